/*
 * Provides a reversible character substitution for strings and passes the system password through
 * CMConnection, encrypted and decrypted by VMEncryptKey. Encode and Decode read CodeTable, which
 * only the string-argument constructor fills. The parameterless constructor instead creates the
 * system folder under CMSystem.SYSTEM_PATH if it is absent.
 */
using System.Text;
using System.IO;
using System.Xml.Serialization;
using CMControl.Library;

namespace CMControl
{
    public class CMEncrypt
    {
        private string SYSTEM_PATH = "\\system\\";
        private string SYSTEM_LOGIN_PASSWD_CNF = "system\\VTS.cnf";
        private string SYSTEM_LOGIN_DEFAULT_PASSWD = "console";
        private int CODE_SIZE = 127;
        
        public CMEncrypt ()
        {
            init();
        }

        /// <summary>
        /// Index i from 32 to 126 maps to 158 minus i, so 'A' (65) becomes ']' (93) and ']' becomes
        /// 'A' again, because applying the map twice returns i; indices 0 to 31 all become spaces.
        /// </summary>
        public CMEncrypt(string a)
        {
            int index = 126;
            CodeTable = new char[CODE_SIZE];
            for (int i = 0; i < 32; i++)
            {
                CodeTable[i] = ' ';
            }
            for (int i = 32; i < CODE_SIZE; i++)
            {
                CodeTable[i] = (char)index;
                index--;
            }
        }

        private void init()
        {
            string dir = CMSystem.SYSTEM_PATH + SYSTEM_PATH;
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
        }

        internal string GetSystemPassword()
        {
            string system_file_name = CMSystem.SYSTEM_PATH + SYSTEM_LOGIN_PASSWD_CNF;
            string result = SYSTEM_LOGIN_DEFAULT_PASSWD;
            // GetInfo is queried with the encrypted default password, and its reply is decrypted
            // before being returned, all while holding this instance's lock.
            lock (this)
            {
                string _temp = CMConnection.GetInstance().GetInfo(VMEncryptKey.GetInstance().GetEncrypt(SYSTEM_LOGIN_DEFAULT_PASSWD));
                result = VMEncryptKey.GetInstance().GetDecrypt(_temp);
                return result;
            }
            
        }

        internal void SetSystemPassword(string pwd)
        {
            CMConnection.GetInstance().SetInfo(VMEncryptKey.GetInstance().GetEncrypt(pwd));
        }

        public string Decode(string msg)
        {
            // Bytes come from the default code page and are handled one by one; those from 128 up
            // are raised by one, reversing Encode's decrement.
            byte[] codes = Encoding.Default.GetBytes(msg);
            char[] code = new char[codes.Length];
            for (int i = 0; i < codes.Length; i++)
            {
                if (codes[i] >= 128)
                {
                    code[i] = (char)(codes[i] + 1);
                }
                else
                {
                    code[i] = GetMetchChar(codes[i]);
                }
            }
            return GetUniString(code);
        }
        
        public string Encode(string msg)
        {
            char[] code = msg.ToCharArray();
            char[] codes = new char[code.Length];

            for (int i = 0; i < code.Length; i++)
            {
                // The cast keeps only the low eight bits for this test, but the subtraction
                // applies to the full character.
                if ((byte)code[i] >= 128)
                {
                    codes[i] = (char)(code[i] - 1);
                }
                else
                {
                    codes[i] = GetMetchChar(code[i]);
                }
            }
            return new string(codes);
        }

        private char GetMetchChar(int idx)
        {
            return CodeTable[idx];
        }

        private char[] CodeTable;

        /// <summary>
        /// Each char is cut to its low byte, and the bytes are then read back through the default
        /// code page.
        /// </summary>
        internal string GetUniString(char[] c)
        {
            byte[] code = new byte[c.Length];
            for (int i = 0; i < code.Length; i++)
            {
                code[i] = (byte)c[i];
            }
            return Encoding.Default.GetString(code);
        }
    }
}
