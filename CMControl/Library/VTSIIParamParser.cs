/*
 * Reads per-port settings from a configuration folder, one Hashtable per portinfo.cnf file. Each
 * subfolder of "ports" whose name starts with "port" holds such a file of key = value lines.
 * getPortList rebuilds the list on every call, collecting tables through getPort and
 * parsePortConf, then orders them by their PORT_NO entry.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace CMControl.Library
{
    class VTSIIParamParser
    {
        #region 멤버 정의
        private ArrayList PortList = new ArrayList();
        private string LocalPath = null;
        #endregion

        #region 생성자
        /// <summary>
        /// VTSII사용자 param파일로부터 데이타 가져오는 생성자
        /// </summary>
        public VTSIIParamParser(string path)
        {
            // Joined to "ports\\" by plain concatenation, so the path has to end with a directory
            // separator.
            LocalPath = path;
        }
        #endregion

        #region 멤버 함수
        #region public
        /// <summary>
        /// 화면에 뿌릴 포트 리스트를 얻어옴
        /// </summary>
        /// <returns>ArrayList</returns>
        public ArrayList getPortList()
        {
            PortList = new ArrayList();
            getPort();

            #region PORT NO에 따라 포트를 정렬함
            ArrayList newPortList = new ArrayList();
            // Port numbers are matched as strings against 1 up to the table count: tables numbered
            // 3, 1, 2 come out 1, 2, 3, while two tables numbered 1 and 5 keep only port 1.
            for (int i = 1; i <= PortList.Count; i++)
            {
                for (int j = 0; j < PortList.Count; j++)
                {
                    Hashtable param = (Hashtable)PortList[j];
                    if (param["PORT_NO"].ToString().Equals("" + i)) //타입맞추기용
                    {
                        newPortList.Add(param);
                    }
                }
            }

            PortList = newPortList;
            #endregion

            return PortList;
        }

        #endregion

        #region private
        /// <summary>
        /// VTSII 컨피그파일로 부터 포트 결과를 가져옴.
        /// </summary>
        /// <returns></returns>
        private int getPort()
        {
            string portParentPath = this.LocalPath + "ports\\";
            string[] paths = Directory.GetDirectories(portParentPath);

            int sum = 0;
            for (int i = 0; i < paths.Length; i++)
            {
                string folderName = Path.GetFileName(paths[i]);
                // Case-sensitive prefix test: "port2" is read, while "Port2" and "serial" are
                // skipped.
                if (folderName.IndexOf("port") == 0)
                {
                    string portStringpath = paths[i] + "\\portinfo.cnf";
                    Hashtable portParam = parsePortConf(portStringpath);
                    if (portParam.Count > 0)
                    {
                        PortList.Add(portParam);
                    }
                }
            }

            return sum;
        }

        /// <summary>
        /// Serial의 string_file을 파싱하여 결과를 Hashtable로 반환
        /// </summary>
        /// <param name="file">Serial의 string_file경로</param>
        /// <returns>Hashtable</returns>
        private Hashtable parsePortConf(string file)
        {
            // A missing or unreadable file throws here, before the try block, and the exception
            // leaves getPortList.
            FileStream fs = File.Open(file, FileMode.Open, FileAccess.Read);
            StreamReader sr = new StreamReader(fs, System.Text.Encoding.Default);
            sr.BaseStream.Seek(0, SeekOrigin.Begin);

            Hashtable portinfo = new Hashtable();

            string portNo = "";
            try
            {
                while (sr.Peek() > -1)
                {
                    try
                    {
                        string line = sr.ReadLine();
                        //portinfo.portNo를 "/serial/serial_config/*8/str/path = /dev/plat/tty9
                        //에서 8을 발라 8을 셋팅함.
                        if (line.IndexOf("/serial/serial_config/ports/*") == 0)
                        {
                            portNo = line.Substring(line.IndexOf("*") + 1);
                            portNo = portNo.Substring(0, portNo.IndexOf("/"));
                        }

                        if (line.Trim().Length > 4)
                        {
                            // The key is the last '/' segment before '=', upper-cased, and the
                            // value is the trimmed text after it: "a/b/speed = 9600" gives SPEED =
                            // 9600. A line without '=' or a repeated key throws, and the inner
                            // catch skips that line, so a key's first value is kept.
                            string key = line.Substring(0, line.IndexOf("=")).Trim().ToUpper();
                            string value = line.Substring(line.IndexOf("=") + 1).Trim();
                            key = key.Substring(key.LastIndexOf("/") + 1);

                            portinfo.Add(key, value);
                        }
                    }
                    catch (Exception)
                    {

                    }
                }

                portinfo.Add("PORT_NO", portNo);
            }
            finally
            {
                sr.Close();
                fs.Close();
            }

            return portinfo;
        }
        #endregion
        #endregion
    }
}
