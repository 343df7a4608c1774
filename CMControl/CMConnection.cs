/*
 * Keeps one OLE DB connection to the program's local database file and turns device, port, cluster
 * and X-start records into SQL text and back into lists of records. A single instance lives in a
 * static field. GetInstance checks it by opening and closing it, rebuilds it once on failure and
 * raises DeadDB through SendError; isMessage limits that event to one per run of failures. Each
 * data method opens the shared connection, runs its statements and closes it in finally, so
 * methods that open it must run one after another, never inside each other. Values are spliced
 * into SQL after GetString doubles their single quotes. Most query errors are printed or swallowed
 * rather than thrown, so callers get empty lists, default records or no effect.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Text;
using System.Data;
using System.Data.OleDb;

namespace CMControl
{
	/// <summary>
	/// 데이타 베이스 연결 클래스이다.
	/// </summary>
	public class CMConnection
    {
        /// <summary>
        /// The one connection every method shares. It starts closed; each method opens it for its
        /// own statements and closes it in finally, so only one method can have it open at a time.
        /// </summary>
        private OleDbConnection DBConnection;
        // 데이타베이스 연결
        private string[] XstartSchema =
{
										"CREATE TABLE VTS_XSTART(  "+
										"PORT_ID VARCHAR(50), "+      //Target 디바이스 아이디
										"COMMAND  VARCHAR(255), "+
										"HOST_IP VARCHAR(20),  "+
										"PORT_NUM VARCHAR(10), "+   //XSTART 포트번호
										"PROTOCOL VARCHAR(50) "+     //XSTART 사용되는 프로토콜
										")",
										//X START 놈의 PORTID로 검색하자
										"CREATE INDEX VTS_XSTART_IDX ON VTS_XSTART(PORT_ID) ",
										
										//XStart 커맨드 리스트
										"CREATE TABLE XSTART_COMMAND ( "+
										"COMMAND_NM VARCHAR(255), "+
										"COMMAND VARCHAR(255) "+
										") "
									} ;
        /// <summary>
        /// Seed rows for XSTART_COMMAND, each pairing a display name (COMMAND_NM) with a command
        /// line (COMMAND); GetCommandList reads such rows back as COMMAND_INFO entries.
        /// </summary>
        private string[] XstartData =
{
										"INSERT INTO XSTART_COMMAND(COMMAND_NM, COMMAND) VALUES ('Common Desktop(CDE)',\t'/usr/dt/bin/Xsession') ",
										"INSERT INTO XSTART_COMMAND(COMMAND_NM, COMMAND) VALUES ('dtterm',\t'/usr/dt/bin/dtterm -ls -display $DISPLAY') ",
										"INSERT INTO XSTART_COMMAND(COMMAND_NM, COMMAND) VALUES ('Gnome',\t'/usr/bin/gnome-session') ",
										"INSERT INTO XSTART_COMMAND(COMMAND_NM, COMMAND) VALUES ('KDE',\t'/usr/bin/startkde') ",
										"INSERT INTO XSTART_COMMAND(COMMAND_NM, COMMAND) VALUES ('XDM(Linux)',\t'/etc/X11/xdm/Xsession')  ",
										"INSERT INTO XSTART_COMMAND(COMMAND_NM, COMMAND) VALUES ('XDM(Unix)',\t'/usr/lib/X11/xdm/Xsession')  ",
										"INSERT INTO XSTART_COMMAND(COMMAND_NM, COMMAND) VALUES ('xterm',\t'/usr/bin/X11/xterm -ls -display $DISPLAY')  ",
										"INSERT INTO XSTART_COMMAND(COMMAND_NM, COMMAND) VALUES ('xterm(Linux)',\t'/usr/X11R6/bin/xterm -ls -display $DISPLAY')  ",
										"INSERT INTO XSTART_COMMAND(COMMAND_NM, COMMAND) VALUES ('xterm(Solaris)',\t'/usr/openwin/bin/xterm -ls -display $DISPLAY') " } ;

        /// <summary>
        /// Column additions for VTS_DEVICE, run one at a time by InitClusterInfo. These twelve
        /// columns are the ones SetClustering writes and GetDeviceResult reads at positions 16 to
        /// 27, in this same order.
        /// </summary>
        private string[] ClusterSchema ={
										//Cluster computing 넣어줌
										"ALTER TABLE VTS_DEVICE ADD CLS_VTS_IP VARCHAR(50)        ", 
										"ALTER TABLE VTS_DEVICE ADD CLS_VTS_PORT VARCHAR(50)      ",
										"ALTER TABLE VTS_DEVICE ADD CLS_VTS_LOGIN_ID VARCHAR(50)  ",
										"ALTER TABLE VTS_DEVICE ADD CLS_VTS_PWD VARCHAR(50)       ",
										"ALTER TABLE VTS_DEVICE ADD CLS_VTS_PORT_01 VARCHAR(50)   ",
										"ALTER TABLE VTS_DEVICE ADD CLS_VTS_PORT_02 VARCHAR(50)   ",
										"ALTER TABLE VTS_DEVICE ADD CLS_VTS_A VARCHAR(50)         ",
										"ALTER TABLE VTS_DEVICE ADD CLS_VTS_B VARCHAR(50)         ",
										"ALTER TABLE VTS_DEVICE ADD IS_ON_PORT VARCHAR(50)        ",
										"ALTER TABLE VTS_DEVICE ADD CLS_EX1 VARCHAR(50)           ",
										"ALTER TABLE VTS_DEVICE ADD CLS_EX2 VARCHAR(50)           ",
										"ALTER TABLE VTS_DEVICE ADD CLS_EX3 VARCHAR(50)           "
									} ;
		
		/// <summary>
		/// Private, so instances come only from the static Connection field and from GetInstance's
		/// rebuild. The connection string points at data\CM_DATA.vme under CMSystem.SYSTEM_PATH,
		/// and the connection is not opened here.
		/// </summary>
		private CMConnection()
		{
			DBConnection = new OleDbConnection();
			DBConnection.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=\"" + CMSystem.SYSTEM_PATH + @"data\CM_DATA.vme"";Persist Security Info=True;Jet OLEDB:Database Password=<DB_PASSWORD>";
		}
		/// <summary>
		/// 데이타 베이스와 다시 접속하기 위해서 Connection을 다시 한번 맺는다.
		/// </summary>
		public void ReConnection()
		{
			// The old connection is closed before the object is replaced. The new one uses the
			// same string as the constructor and stays closed until a method opens it.
			if(DBConnection != null)
			{
				DBConnection.Close();
                DBConnection = null;
            }
			DBConnection = new OleDbConnection();
			DBConnection.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=\"" + CMSystem.SYSTEM_PATH + @"data\CM_DATA.vme"";Persist Security Info=True;Jet OLEDB:Database Password=<DB_PASSWORD>";

        }
        // 현재  커넥션을 가진다.
        private static CMConnection Connection = new CMConnection();
        /// <summary>
        /// True after a failed GetInstance has reported through DeadDB; while it is true, SendError
        /// raises nothing.
        /// </summary>
        internal static bool isMessage = false;
        /// <summary>
        /// Returns the shared instance after a live check. The instance is returned even when the
        /// database cannot be reached, so callers still get an object whose queries will fail
        /// quietly.
        /// </summary>
        public static CMConnection GetInstance()
        {

            // 현재 데이타 베이스 연결 상태가 오류 일 경우
            try
            {
                // isAlive opens and closes the connection. If that fails, the instance is replaced
                // once and checked again before the failure is treated as real.
                if ( !Connection.isAlive())
                {
                    Connection = null;
                    // 예외시 다시 하번 생성
                    Connection = new CMConnection();
                    if ( !Connection.isAlive())
                    {
                        // Thrown only to reach the catch below, where the failure is reported; the
                        // exception itself goes no further.
                        throw new Exception("adsf");
                    }

                }
                else
                {
                    // A successful check re-arms the event, so the next failure is reported again.
                    isMessage = false;
                }
            }
			catch(Exception ex)
			{
                // SendError reads isMessage before it is set here, so DeadDB fires only on the
                // first failure of a run. For example, three failing calls in a row raise the
                // event once, and a good call in between would let the next failure raise it
                // again.
                SendError();
                isMessage = true;
			}
            lock(Connection)
            {
                return Connection;
            }
        }

		#region 데이타 베이스 연결 실패시 이벤트 생성!!
        /// <summary>
        /// Raised with no arguments by SendError when the database cannot be reached. It is static,
        /// so handlers stay attached when GetInstance replaces the instance.
        /// </summary>
        public static event CantDBEventHandler DeadDB;
        
        /// <summary>
        /// 데이타 베이스가 문제가 발생할 경우 호출되는 메소드
        /// 이벤트를 발생시킴
        /// </summary>
        internal static void SendError ( )
        {
            // Skipped when isMessage is true, so a failure already reported is not raised again;
            // the null check covers the case where no handler is attached.
            if ( !isMessage)
            {
                if ( DeadDB != null)
                {
                    DeadDB();
                }
            }
        }

        #endregion // 데이타 베이스 연결 실패시 이벤트 생성!!

        /// <summary>
        /// 데이타 베이스 연결 상태를 체크한다.
        /// </summary>
        /// <returns>정상결과:true</returns>
        internal bool isAlive()
        {
            // Counts the database as reachable when Open succeeds. The connection is closed again
            // in finally either way, so the check leaves nothing open. Any exception from Open is
            // printed and gives false.
            OleDbCommand command = new OleDbCommand();
            try
            {
                command.Connection = DBConnection;
                DBConnection.Open();
                return true;

            }
            catch(Exception ex)
            {
                System.Console.Out.WriteLine(ex.Message.ToString());
                return false;
            }
            finally
            {
                DBConnection.Close(); // 커넥션 종료
            }
        }

        /// <summary>
        /// Each ALTER goes through ExecuteNonQuery separately. One that fails, for example because
        /// its column is already there, is only printed and the rest still run, so calling this
        /// again does not stop at the first column.
        /// </summary>
        internal void InitClusterInfo ( )
        {
            for ( int i = 0;i < ClusterSchema.Length;i++)
            {
                ExecuteNonQuery(ClusterSchema[i]);
            }
        }

        internal void InitXStartInfo ( )
        {
           
        }

        public static void ReloadConnection ( )
        {
          
        }

        internal void SetClustering(string device_id,CLUSTER_INFO Cluster)
        {
            // Overwrites all twelve cluster columns of the VTS_DEVICE row whose DEVICE_NO is
            // device_id. Null fields are stored as '', and an empty ClusterVTS_Ip makes
            // GetDeviceResult report the device as not clustered. No matching row means no change
            // and no error.
            string  query = "UPDATE VTS_DEVICE SET  "+
                            "CLS_VTS_IP = '"    +GetString(Cluster.ClusterVTS_Ip)                          + "',  "+
                            "CLS_VTS_PORT = '"  +GetString(Cluster.ClusterVTS_Port)                  + "',  "+
                            "CLS_VTS_LOGIN_ID = '" +GetString(Cluster.ClusterVTS_ID)          + "',  "+
                            "CLS_VTS_PWD = '"   +GetString(Cluster.ClusterVTS_PWD)                   + "',  "+
                            "CLS_VTS_PORT_01 = '"+GetString(Cluster.ClusterVTS_PORT_A)                      + "',  "+
                            "CLS_VTS_PORT_02 = '"+GetString(Cluster.ClusterVTS_PORT_B)                     + "',  "+
                            "CLS_VTS_A = '"+GetString(Cluster.ClusterVTS_A)                               + "',  "+
                            "CLS_VTS_B = '"    +GetString(Cluster.ClusterVTS_B)                           + "',  "+
                            "IS_ON_PORT = '"   +GetString(Cluster.ClusterVTS_IsOn)                        + "',  "+
                            "CLS_EX1 = '"      +GetString(Cluster.ClusterVTS_Ex1)                         + "',  "+
                            "CLS_EX2 = '"      +GetString(Cluster.ClusterVTS_Ex2)                         + "',  "+
                            "CLS_EX3 = '"      +GetString(Cluster.ClusterVTS_Ex3)                         + "'  "+
                            "WHERE DEVICE_NO = '"+GetString(device_id)+"' ";
            ExecuteNonQuery(query);
        }

        /// <summary>
        /// Lists every XSTART_COMMAND row as a COMMAND_INFO, name from position 0 and command line
        /// from position 1.
        /// </summary>
        internal System.Collections.ArrayList GetCommandList ( )
        {
            return CommandList("SELECT COMMAND_NM, COMMAND FROM XSTART_COMMAND ");
        }

        internal System.Collections.ArrayList GetXStartList (string port_id)
        {
            // The SELECT order PORT_ID, COMMAND, PROTOCOL, PORT_NUM, HOST_IP is the order
            // XStartList reads by position, so the two must change together.
            return XStartList("SELECT PORT_ID, COMMAND, PROTOCOL, PORT_NUM, HOST_IP FROM VTS_XSTART WHERE PORT_ID = '"+GetString(port_id)+"' ");
        }

        /// <summary>
        /// Reports whether the query ran and every row's first column could be read as a string.
        /// The values read are discarded, so only success matters; a NULL in column 0 throws inside
        /// the loop and gives false.
        /// </summary>
        private bool IsXstart( string Query)
        {
            bool result = false;
            OleDbCommand command = new OleDbCommand();
			try
			{
                command.Connection = DBConnection;
                command.CommandText = Query;
                DBConnection.Open();
                OleDbDataReader reader = command.ExecuteReader();
                while(reader.Read())
                {
                    XSTART_INFO info;
                    info.PortId = reader.GetString(0);

                }

				reader.Close();
				result = true;
			}
			catch(Exception ex)
			{
				result = false;
				Console.WriteLine(ToString() + " " + ex.Message);
			}
			finally
			{
				DBConnection.Close(); // 커넥션 종료
			}
			return result;
		}
        /// <summary>
        /// Maps each row by position into PortId, Command, Protocol, PortNum and RemoteIp. A NULL
        /// in any column throws out of the loop, so the list holds only the rows read before it;
        /// the error is printed and the connection still closed.
        /// </summary>
        private ArrayList XStartList ( string Query )
        {
            ArrayList result = new ArrayList();
            OleDbCommand command = new OleDbCommand();
            try
            {
                command.Connection = DBConnection;
                command.CommandText = Query;
                DBConnection.Open();
                OleDbDataReader reader = command.ExecuteReader();
                while ( reader.Read ( ))
                {
                    XSTART_INFO info = new XSTART_INFO();
                    info.PortId = reader.GetString(0);
                    info.Command = reader.GetString(1);
                    info.Protocol = reader.GetString(2);
                    info.PortNum= reader.GetString(3);
                    info.RemoteIp = reader.GetString(4);
                    result.Add(info);
                }
                reader.Close ( );
            }
            catch ( Exception ex )
            {
                Console.WriteLine ( ToString ( )+" "+ex.Message );
            }
            finally
            {
                DBConnection.Close ( );
            }

            return result;
        }

        /// <summary>
        /// Same pattern as XStartList for two columns. A NULL column stops the read, and the rows
        /// already read are returned.
        /// </summary>
        private ArrayList CommandList (string Query )
        {
            ArrayList result = new ArrayList ( );
            OleDbCommand command = new OleDbCommand ( );
            try
            {
                command.Connection = DBConnection;
                command.CommandText = Query;
                DBConnection.Open ( );
                OleDbDataReader reader = command.ExecuteReader ( );
                while ( reader.Read ( ) )
                {
                    COMMAND_INFO info = new COMMAND_INFO();
                    info.CommandName = reader.GetString(0);
                    info.Command = reader.GetString(1);

                    result.Add ( info );
                }
                reader.Close ( );
            }
			catch(Exception ex)
			{
                Console.WriteLine ( ex.Message );
			}
            finally
            {
                DBConnection.Close ( );
            }
            return result;
        }

		/// <summary>
		/// 데이타 베이스에서 질의를 한 결과를 장비 리스트에 넣어서 반환한다.
		/// </summary>
		/// <param name="Query">SELECT 질의어</param>
		/// <returns>장비 리스트</returns>
		private ArrayList GetDeviceResult(string Query)
		{
			// Positions 0 to 15 are the device columns and 16 to 27 the cluster columns, in the
			// order of the SELECTs in GetDeviceList, GetDeviceInfo and GetExportDevice. A query
			// with another column order would fill the wrong fields.
			ArrayList result = new ArrayList();
			OleDbCommand command = new OleDbCommand();
			try
			{
				command.Connection = DBConnection;
				command.CommandText = Query;
				DBConnection.Open();
				OleDbDataReader reader = command.ExecuteReader();

				while(reader.Read())
				{
                    DEVICE_INFO device = new DEVICE_INFO();
					// Each column gets its own try because GetString throws on a NULL value. A
					// NULL leaves that field at its default, and the rest of the row is still
					// read.
					try
					{
						device.DeviceNo		    = reader.GetString(0);
					}catch(Exception e)
					{
						
					}
					try
					{
                        device.DeviceParentNo = reader.GetString(1);
					}catch(Exception e)
					{
					}
					try
					{
                        device.DeviceType = reader.GetString(2);
					}catch(Exception e)
					{
					}
					try
					{
                        device.DeviceName = reader.GetString(3);
					}catch(Exception e)
					{
					}
					try
					{
                        device.DeviceOrgName = reader.GetString(4);
					}catch(Exception e)
					{
					}
					try
					{
                        device.DeviceIP = reader.GetString(5);
					}catch(Exception e)
					{
					}
                    try
                    {
                        device.DeviceMac = reader.GetString(6);
                    }catch(Exception e)
					{
					}
                    try
                    {
                        device.DeviceVer = reader.GetString(7);
                    }catch(Exception e)
					{
					}
                    try
                    {
                        device.DeviceMemo = reader.GetString(8);
                    }catch(Exception e)
					{
					}
                    try
                    {
                        device.DeviceLoginID = reader.GetString(9);
                    }catch(Exception e)
					{
					}
                    try
                    {
                        device.DevicePasswd = reader.GetString(10);
                    }catch(Exception e)
					{
					}
                    try
                    {
                        device.DeviceEx1 = reader.GetString(11);
                    }catch(Exception e)
					{
					}
                    try
                    {
                        device.DeviceEx2 = reader.GetString(12);
                    }catch(Exception e)
					{
					}
                    try
                    {
                        device.DeviceEx3 = reader.GetString(13);
                    }catch(Exception e)
					{
					}
                    try
                    {
                        device.DeviceEx4 = reader.GetString(14);
                    }catch(Exception e)
					{
					}
                    try
                    {
                        device.DeviceEx5= reader.GetString(15);
                    }catch(Exception e)
					{
					}
                    // Cluster columns are read into a separate record that is attached as
                    // DeviceCluster; each again has its own try for NULL columns.
                    CLUSTER_INFO clinfo = new CLUSTER_INFO ( );
                    try
                    {
                        try
                        {
                            clinfo.ClusterVTS_Ip = reader.GetString ( 16 );
                        }catch(Exception e)
					    {
					    }
                        try
                        {
                            clinfo.ClusterVTS_Port = reader.GetString ( 17 );
                        }catch(Exception e)
					    {
					    }
                        try
                        {
                            clinfo.ClusterVTS_ID = reader.GetString ( 18 );
                        }catch(Exception e)
					    {
					    }
                        try
                        {
                            clinfo.ClusterVTS_PWD = reader.GetString ( 19 );
                        }catch(Exception e)
					    {
					    }
                        try
                        {
                            clinfo.ClusterVTS_PORT_A = reader.GetString ( 20 );
                        } catch ( Exception e )
                        {
                        }
                        try
                        {
                            clinfo.ClusterVTS_PORT_B = reader.GetString ( 21 );
                        }catch(Exception e)
					    {
					    }
                        try
                        {
                            clinfo.ClusterVTS_A = reader.GetString ( 22 );
                        }catch(Exception e)
					    {
					    }
                        try
                        {
                            clinfo.ClusterVTS_B = reader.GetString ( 23 );
                        }catch(Exception e)
					    {
					    }
                        try
                        {
                            clinfo.ClusterVTS_IsOn = reader.GetString ( 24 );
                        } catch ( Exception e )
                        {
                        }
                        try
                        {
                            clinfo.ClusterVTS_Ex1 = reader.GetString ( 25 );
                        } catch ( Exception e )
                        {
                        }
                        try
                        {
                            clinfo.ClusterVTS_Ex2 = reader.GetString ( 26 );
                        } catch ( Exception e )
                        {
                        }
                        try
                        {
                            clinfo.ClusterVTS_Ex3 = reader.GetString ( 27 );
                        } catch ( Exception e )
                        {
                        }
                        // IsCluster is set to false first so it stays false when ClusterVTS_Ip is
                        // null: Equals then throws and the outer catch skips the true branch. Only
                        // a non-empty IP marks a cluster, and AddDevice writes '' to these
                        // columns, so new devices read back as not clustered.
                        device.IsCluster = false;
                        if(!clinfo.ClusterVTS_Ip.Equals(""))
                            device.IsCluster = true;
                    }
					catch(Exception e)
					{
					}
                    // The device is added even when some of its columns failed, so callers get
                    // records with unset fields rather than fewer rows.
                    device.DeviceCluster = clinfo;
					result.Add(device);
				}

				reader.Close();
			}catch(Exception e)
			{
				// A failure of the query itself is logged by stack trace, and the rows read before
				// it are still returned.
				CMLogManager.GetInstance().SetLog(e.StackTrace);
			}
			finally
			{
				DBConnection.Close(); // 커넥션 종료
			}
			return result;
		}
		/// <summary>
		/// 데이타 베이스에서 질의를 한 결과를 포트 리스트에 넣어서 반환한다.
		/// </summary>
		/// <param name="Query">SELECT 질의어</param>
		/// <returns>포트 리스트</returns>
		private ArrayList GetPortResult(string Query)
		{
			// Reads ports by positions 0 to 19. Its callers use SELECT *, so the positions follow
			// the table's own column order, the same order AddPort and AddRealPort rely on for
			// their INSERT without a column list. PortEx5, the twenty-first column, is not read.
			ArrayList result = new ArrayList();
			OleDbCommand command = new OleDbCommand();
			command.Connection = DBConnection;

			// 커넥션 open
			try
			{
				command.CommandText = Query;
				DBConnection.Open();
				OleDbDataReader reader = command.ExecuteReader();

				while(reader.Read())
				{
                    PORT_INFO port = new PORT_INFO();
					// Same per-column try as in GetDeviceResult: a NULL column leaves that field
					// unset instead of dropping the row.
					try
					{
                        port.PortID = reader.GetString ( 0 );

					}
					catch(Exception e)
					{
					}
					try
					{
                        port.PortType = reader.GetString ( 1 );

					}
					catch(Exception e)
					{
					}
					try
					{
			            port.PortNo= reader.GetString ( 2 );

					}
					catch(Exception e)
					{
					}
					try
					{
                        port.PortParentID = reader.GetString ( 3 );

					}
					catch(Exception e)
					{
					}
					try
					{
                        port.DeviceID   = reader.GetString ( 4 );

					}
					catch(Exception e)
					{
					}
					try
					{
                        port.DeviceType = reader.GetString ( 5 );

					}
					catch(Exception e)
					{
					}
					try
					{
                        port.DeviceParentID = reader.GetString ( 6 );

					}
					catch(Exception e)
					{
					}
					try
					{
                        port.PortOrgName = reader.GetString ( 7 );

					}
					catch(Exception e)
					{
					}
					try
					{
                        port.PortName = reader.GetString ( 8 );

					}
					catch(Exception e)
					{
					}
					try
					{
                        port.LocalIP = reader.GetString ( 9 );

					}
					catch(Exception e)
					{
					}
					try
					{
                        port.LocalPort = reader.GetString ( 10 );

					}
					catch(Exception e)
					{
					}
					try
					{
                        port.LocalProtocol  = reader.GetString ( 11 );

					}
					catch(Exception e)
					{
					}
					try
					{
                        port.DestIP = reader.GetString ( 12 );

					}
					catch(Exception e)
					{
					}
					try
					{
                        port.DestPort = reader.GetString ( 13 );

					}
					catch(Exception e)
					{
					}
					try
					{
                        port.DestProtocol = reader.GetString ( 14 );

					}
					catch(Exception e)
					{
					}
					try
					{
                        port.PortMemo = reader.GetString ( 15 );

					}
					catch(Exception e)
					{
					}
					try
					{
                        port.PortEx1 = reader.GetString ( 16 );

					}
					catch(Exception e)
					{
					}
					try
					{
			            port.PortEx2 = reader.GetString ( 17 );

					}
					catch(Exception e)
					{
					}
					try
					{
                        port.PortEx3 = reader.GetString ( 18 );

					}
					catch(Exception e)
					{
					}
					try
					{
       				    port.PortEx4 = reader.GetString ( 19 );

					}
					catch(Exception e)
					{
					}
					
					result.Add(port);
				}

				reader.Close();
			}
			catch(Exception e)
			{}
			finally
			{
				DBConnection.Close(); // 커넥션 종료
			}
			// Query errors are swallowed without logging, so an empty list can mean either no
			// ports or a failed read.
			return result;
		}

        /// <summary>
        /// NT터미널 포트 추가하기 기능
        /// </summary>
        /// <param name="device_no"></param>
        /// <param name="port_name"></param>
        /// <param name="port_ip"></param>
        internal void AddNTPort ( string device_no , string port_name , string port_ip)
        {
            // The INSERT names no columns, so the twenty-one values built below must stay in
            // VTS_PORT's column order, the order AddVtalPort lists.
            string query = "INSERT INTO VTS_PORT VALUES ( @DATA_VALUE ) ";
            OleDbCommand Command = new OleDbCommand ( );

            StringBuilder data = new StringBuilder ( );

            try
            {
                Command.Connection = DBConnection;


                // A new PORT_INFO supplies the values for the columns this method has no argument
                // for.
                PORT_INFO fport = new PORT_INFO ( );
                // GetMaxPortNo opens and closes the shared connection itself, so it has to run
                // here, before DBConnection.Open below. Called while the connection is open, its
                // Open would throw and its finally would close the connection this method needs.
                data.Append ( "'" + GetMaxPortNo( "NTXP" ).Trim ( ) + "'," );
                data.Append ( "'" + "NTXP".Trim ( ) + "'," );
                data.Append ( "'" + "".Trim ( ) + "'," );
                data.Append ( "'" + "".Trim ( ) + "'," );
                data.Append ( "'" + GetString( device_no ).Trim ( ) + "'," );
                data.Append ( "'" + GetString("NTXP").Trim ( ) + "'," );
                data.Append ( "'" + GetString( fport.DeviceParentID ).Trim ( ) + "'," );
                data.Append ( "'" + GetString( fport.PortOrgName ).Trim ( ) + "'," );
                data.Append ( "'" + GetString( port_name ).Trim ( ) + "'," );
                data.Append ( "'" + "".Trim ( ) + "'," );
                data.Append ( "'" + GetString( fport.LocalPort ).Trim ( ) + "'," );
                data.Append ( "'" + GetString( fport.LocalProtocol ).Trim ( ) + "'," );
                // port_ip goes into DEST_IP, while LOCAL_IP, the tenth value, is left empty. The
                // port belongs to device_no, with NTXP as both port type and device type.
                data.Append ( "'" + GetString( port_ip ).Trim ( ) + "'," );
                data.Append ( "'" + GetString( fport.DestPort ).Trim ( ) + "'," );
                data.Append ( "'" + GetString( fport.DestProtocol ).Trim ( ) + "'," );
                data.Append ( "'" + GetString( fport.PortMemo ).Trim ( ) + "'," );
                data.Append ( "'" + GetString( fport.PortEx1 ).Trim ( ) + "'," );
                data.Append ( "'" + GetString( fport.PortEx2 ).Trim ( ) + "'," );
                data.Append ( "'" + GetString( fport.PortEx3 ).Trim ( ) + "'," );
                data.Append ( "'" + GetString( fport.PortEx4 ).Trim ( ) + "'," );
                data.Append ( "'" + GetString( fport.PortEx5 ).Trim ( ) + "'" );

                DBConnection.Open ( );

                // The values replace the @DATA_VALUE marker as plain text; the marker is not an
                // OLE DB parameter.
                query = query.Replace("@DATA_VALUE", data.ToString());
                Command.CommandText = query;
                Command.ExecuteNonQuery();

            }
            catch ( Exception e )
            {
                // Failures are only printed; the caller gets no sign that the port was not stored.
                Console.WriteLine(ToString()+" AddNTPort "+e.Message.ToString());
            }
            finally
            {
                DBConnection.Close(); // 커넥션 종료
            }
        }

       


        /// <summary>
        /// REAL 다비이스의 포트 하나를 추가한다.
        /// </summary>
        /// <param name="TmpPort"></param>
        internal void AddRealPort (   PORT_INFO TmpPort )
        {
            // The port ID comes from GetMaxPortNo("REAL") rather than TmpPort.PortID, and
            // DEVICE_PARENT_ID is always stored empty. All other values come from TmpPort in table
            // column order, which is why GetMaxPortNo must run before the Open below.
            string query = "INSERT INTO VTS_PORT VALUES ( @DATA_VALUE ) ";
            OleDbCommand Command = new OleDbCommand ( );

            StringBuilder data = new StringBuilder ( );

            try
            {
                Command.Connection = DBConnection;

                data.Append ( "'" +GetMaxPortNo("REAL").Trim ( ) + "'," );
                data.Append ( "'" + GetString(TmpPort.PortType).Trim ( ) + "'," );
                data.Append ( "'" + GetString(TmpPort.PortNo).Trim ( ) + "'," );
                data.Append ( "'" + GetString(TmpPort.PortParentID).Trim ( ) + "'," );
                data.Append ( "'" + GetString(TmpPort.DeviceID).Trim ( ) + "'," );
                data.Append ( "'" + GetString(TmpPort.DeviceType).Trim ( ) + "'," );
                data.Append ( "'" + "".Trim ( ) + "'," );
                data.Append ( "'" + GetString(TmpPort.PortOrgName).Trim ( ) + "'," );
                data.Append ( "'" + GetString(TmpPort.PortName).Trim ( ) + "'," );
                data.Append ( "'" + GetString(TmpPort.LocalIP).Trim ( ) + "'," );
                data.Append ( "'" + GetString(TmpPort.LocalPort).Trim ( ) + "'," );
                data.Append ( "'" + GetString(TmpPort.LocalProtocol).Trim ( ) + "'," );
                data.Append ( "'" + GetString(TmpPort.DestIP).Trim ( ) + "'," );
                data.Append ( "'" + GetString(TmpPort.DestPort).Trim ( ) + "'," );
                data.Append ( "'" + GetString(TmpPort.DestProtocol).Trim ( ) + "'," );
                data.Append ( "'" + GetString(TmpPort.PortMemo).Trim ( ) + "'," );
                data.Append ( "'" + GetString(TmpPort.PortEx1).Trim ( ) + "'," );
                data.Append ( "'" + GetString(TmpPort.PortEx2).Trim ( ) + "'," );
                data.Append ( "'" + GetString(TmpPort.PortEx3).Trim ( ) + "'," );
                data.Append ( "'" + GetString(TmpPort.PortEx4).Trim ( ) + "'," );
                data.Append ( "'" + GetString(TmpPort.PortEx5).Trim ( ) + "'" );

                DBConnection.Open ( );
                // The single insert runs inside a transaction on the open connection. The command
                // has to carry that transaction, because OLE DB commands on a connection with a
                // pending local transaction need it assigned.
                Command.Transaction = DBConnection.BeginTransaction ( );
                query = query.Replace("@DATA_VALUE", data.ToString());
                Command.CommandText = query;
                Command.ExecuteNonQuery();
                Command.Transaction.Commit ( );

            }
            catch ( Exception e )
            {
                Console.WriteLine(ToString()+" [AddRealPort] "+e.Message.ToString());
            }
            finally
            {
                DBConnection.Close(); // 커넥션 종료
            }
        }


        /// <summary>
        /// VTAL  포트 하나를 추가한다.
        /// </summary>
        /// <param name="device_id"></param>
        /// <param name="TmpPort"></param>
        internal void AddVtalPort (string device_id,   PORT_INFO TmpPort )
        {
            // Names its columns, so it does not depend on table order. The new row is owned by
            // device_id, while DEVICE_PARENT_ID takes TmpPort.DeviceID, the source port's device.
            // RemoveDevice, RemoveDevicePort, ReplaceDeviceIP and ReplaceDeviceProtocol reach such
            // rows through DEVICE_PARENT_ID.
            string query = "INSERT INTO VTS_PORT (PORT_ID, PORT_TYPE, PORT_NO, PORT_PARENT_ID, DEVICE_ID, " +
                "DEVICE_TYPE, DEVICE_PARENT_ID, PORT_ORG_NAME, PORT_NAME, LOCAL_IP, LOCAL_PORT, " +
                "LOCAL_PROTOCOL, DEST_IP, DEST_PORT, DEST_PROTOCOL, PORT_MEMO, PORT_EX1, PORT_EX2, " +
                "PORT_EX3, PORT_EX4, PORT_EX5 )VALUES ( @DATA_VALUE ) ";
            OleDbCommand Command = new OleDbCommand ( );

            StringBuilder data = new StringBuilder ( );

            try
            {
                Command.Connection = DBConnection;

                data.Append ( "'" + GetMaxPortNo("VTAL").Trim ( ) + "'," );
                data.Append ( "'" + "VTAL".Trim ( ) + "'," );
                data.Append ( "'" + GetString(TmpPort.PortNo).Trim ( ) + "'," );
                data.Append ( "'" + GetString(TmpPort.PortParentID).Trim ( ) + "'," );
                data.Append ( "'" + GetString(device_id).Trim ( ) + "'," );
                data.Append ( "'" + GetString(TmpPort.DeviceType).Trim ( ) + "'," );
                data.Append ( "'" + GetString(TmpPort.DeviceID).Trim ( ) + "'," );
                data.Append ( "'" + GetString(TmpPort.PortOrgName).Trim ( ) + "'," );
                data.Append ( "'" + GetString(TmpPort.PortName).Trim ( ) + "'," );
                data.Append ( "'" + GetString(TmpPort.LocalIP).Trim ( ) + "'," );
                data.Append ( "'" + GetString(TmpPort.LocalPort).Trim ( ) + "'," );
                data.Append ( "'" + GetString(TmpPort.LocalProtocol).Trim ( ) + "'," );
                data.Append ( "'" + GetString(TmpPort.DestIP).Trim ( ) + "'," );
                data.Append ( "'" + GetString(TmpPort.DestPort).Trim ( ) + "'," );
                data.Append ( "'" + GetString(TmpPort.DestProtocol).Trim ( ) + "'," );
                data.Append ( "'" + GetString(TmpPort.PortMemo).Trim ( ) + "'," );
                data.Append ( "'" + GetString(TmpPort.PortEx1).Trim ( ) + "'," );
                data.Append ( "'" + GetString(TmpPort.PortEx2).Trim ( ) + "'," );
                data.Append ( "'" + GetString(TmpPort.PortEx3).Trim ( ) + "'," );
                data.Append ( "'" + GetString(TmpPort.PortEx4).Trim ( ) + "'," );
                data.Append ( "'" + GetString(TmpPort.PortEx5).Trim ( ) + "'" );
                DBConnection.Open ( );
                System.Console.WriteLine(query.Replace("@DATA_VALUE", data.ToString()));

                query = query.Replace("@DATA_VALUE", data.ToString());
                Command.CommandText = query;
                Command.ExecuteNonQuery();
            }
            catch ( Exception e )
            {
                Console.WriteLine(ToString()+" [AddVtalPort] "+e.Message);
            }
            finally
            {
                DBConnection.Close(); // 커넥션 종료
            }
        }


        /// <summary>
        /// 수동으로 장비를 추가하고, 포트 팝업 을 처리한다.
        /// </summary>
        /// <param name="Device"></param>
        /// <param name="StartPortNo"></param>
        /// <param name="PortCnt"></param>
        /// <param name="protocol"></param>
        /// <param name="keepPorts"></param>
        /// <returns></returns>
        internal ArrayList Add_GetParameterByManual ( DEVICE_INFO Device , int StartPortNo , int PortCnt ,int protocol , bool keepPorts)
        {

            ArrayList result = new ArrayList ( );
            // maximumport is the next free REAL port ID, and port i gets maximumport + i. Example:
            // with 10000004 as the stored maximum, maximumport is 10000005; StartPortNo 7001 and
            // PortCnt 3 give IDs 10000005 to 10000007, local ports 7001 to 7003, and names Dev#1
            // to Dev#3 for a device named Dev. A skipped port still uses up its ID.
            int maximumport = Int32.Parse(GetMaxPortNo("REAL"));
            // Without keepPorts, the device's ports and the ports that name it as DEVICE_PARENT_ID
            // are deleted first, so OldList below comes back empty when the delete succeeds.
            if(!keepPorts)
            {
                RemoveDevicePort(Device.DeviceNo);
            }
            // 기존 포트가 있다면 처리한다.
            ArrayList OldList = GetDevicePort(Device.DeviceNo);
            // 지금 스캔된 리스트를 보여준다.
            for(int i=0; i<PortCnt; i++)
            {
                int pnum = i+1;
                PORT_INFO TmpVTSPort = new PORT_INFO();
                TmpVTSPort.PortID        = (maximumport + i) + "";
                TmpVTSPort.PortName      = Device.DeviceName+"#"+pnum;
                TmpVTSPort.DeviceID      = Device.DeviceNo;
                TmpVTSPort.PortType      = "REAL";
                TmpVTSPort.DeviceType    = "REAL";
                TmpVTSPort.PortOrgName   = "";
                TmpVTSPort.PortParentID  = "";
                TmpVTSPort.PortNo        = (StartPortNo + i) + "";
                TmpVTSPort.LocalIP       = Device.DeviceIP;
                TmpVTSPort.LocalPort     = (StartPortNo + i) + "";
                TmpVTSPort.LocalProtocol = protocol+"";

                // GetFindPort returns "" when OldList already has a port on the same LocalPort;
                // that port is not stored, and its local port goes into the result. Otherwise the
                // possibly renamed port is stored and also added to OldList, so later ports in
                // this loop are checked against it.
                string newname = GetFindPort(OldList, TmpVTSPort);
                if(!newname.Equals(""))
                {
                    TmpVTSPort.PortName = newname;
                    OldList.Add(TmpVTSPort);
                    AddPort(TmpVTSPort);
                }
                else
                {
                    result.Add(TmpVTSPort.LocalPort);
                }

            }
            // Holds, as strings, the local port numbers that were skipped because they already
            // existed. An empty list means every one of the PortCnt ports was passed to AddPort.
            return result;
        }

        /// <summary>
        /// 포트이름이 중복되어 포트명이 같으면 중복되는 번호가 없을때가지
        /// 포트이름을 만들어낸다.
        /// 예 :  null, (1), (2)....
        /// </summary>
        /// <param name="List"></param>
        /// <param name="Port"></param>
        /// <returns></returns>
        private string GetFindPort (ArrayList List , PORT_INFO Port )
        {
            // A clash on LocalPort takes precedence and gives "". Otherwise each entry whose name
            // equals the current name adds a suffix, and the comparison goes on with the renamed
            // value. Example: with Dev#1 and Dev#1 (1) in List, Dev#1 matches, RecursivePortName
            // finds (1) taken and returns 2, and the name becomes Dev#1 (2). Any exception, such
            // as a null name in List, ends the search and returns the name as it stands.
            try
            {
                for ( int i = 0;i < List.Count;i++)
                {
                    if(((PORT_INFO)List[i]).LocalPort.Equals(Port.LocalPort))
                    {
                        return "";
                    }
                }

                for(int i=0; i<List.Count; i++)
                {
                    if(((PORT_INFO)List[i]).PortName.Equals(Port.PortName))
                    {
                        int index = 1;
                        index = RecursivePortName(List, Port.PortName, index);
                        Port.PortName = Port.PortName+" ("+index+")";
                    }
                }
            }
            catch(Exception e)
            {}
            return Port.PortName;
        }

        /// <summary>
        /// 포트명이 연속되어 있는 중복되는 수를 가지고, 뽑아
        /// 인덱스 숫자를 넘긴다.
        /// </summary>
        /// <param name="List"></param>
        /// <param name="BaseName"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private int RecursivePortName(ArrayList List, string BaseName, int index)
        {
            // Looks for BaseName followed by " (index)". Each match raises index and rescans the
            // whole list through the recursive call, so the result is the first index, counting up
            // from the start value, with no matching name. Example: with X (1) and X (2) present
            // and start 1, the calls go 1, 2, 3, and 3 is returned.
            for(int i=0;i<List.Count; i++)
            {
                PORT_INFO TmpPort = (PORT_INFO)List[i];
                string numberedName = BaseName+" ("+index+")";
                if(TmpPort.PortName.Equals(numberedName))
                {
                    index++;
                    index = RecursivePortName(List, BaseName, index);
                }
            }
            return index;
        }

        /// <summary>
        /// 새로운 포트를 저장한다.
        /// </summary>
        /// <param name="Port"></param>
        internal void AddPort( PORT_INFO Port)
        {
            // Unlike AddRealPort and AddVtalPort, this keeps the caller's PortID, so the caller
            // must supply a free ID, as Add_GetParameterByManual does from GetMaxPortNo. The
            // INSERT names no columns, so the values follow VTS_PORT's column order.
            string query = "INSERT INTO VTS_PORT VALUES ( @DATA_VALUE ) ";

            StringBuilder data = new StringBuilder();
            // PortID is trimmed before GetString sees it, so a null PortID throws here instead of
            // becoming ''.
            data.Append("'"+GetString(Port.PortID.Trim())   + "',");
            data.Append("'"+GetString(Port.PortType).Trim()     + "',");
            data.Append("'"+GetString(Port.PortNo).Trim()       + "',");
            data.Append("'"+GetString(Port.PortParentID).Trim()      + "',");
            data.Append("'"+GetString(Port.DeviceID).Trim()     + "',");
            data.Append("'"+GetString(Port.DeviceType).Trim()      + "',");
            data.Append("'"+GetString(Port.DeviceParentID).Trim()       + "',");
            data.Append("'"+GetString(Port.PortOrgName).Trim()       + "',");
            data.Append("'"+GetString(Port.PortName).Trim()       + "',");
            data.Append("'"+GetString(Port.LocalIP).Trim()      + "',");
            data.Append("'"+GetString(Port.LocalPort).Trim()      + "',");
            data.Append("'"+GetString(Port.LocalProtocol).Trim()       + "',");
            data.Append("'"+GetString(Port.DestIP).Trim()       + "',");
            data.Append("'"+GetString(Port.DestPort).Trim()      + "',");
            data.Append("'"+GetString(Port.DestProtocol).Trim()   + "',");
            data.Append("'"+GetString(Port.PortMemo).Trim()     + "',");
            data.Append("'"+GetString(Port.PortEx1).Trim()       + "',");
            data.Append("'"+GetString(Port.PortEx2).Trim()       + "',");
            data.Append("'"+GetString(Port.PortEx3).Trim()       + "',");
            data.Append("'"+GetString(Port.PortEx4).Trim()      + "',");
            data.Append("'"+GetString(Port.PortEx5).Trim()      + "'");

            query = query.Replace("@DATA_VALUE", data.ToString());
            ExecuteNonQuery(query);
        }

        /// <summary>
        /// 포트정보를 바꾸는 메소드이다.
        /// </summary>
        /// <param name="Port"></param>
        internal void ChangePortInfo(PORT_INFO Port)
        {
            // Rewrites every column of the port row except PORT_ID, which selects the row; null
            // fields are stored as ''.
            StringBuilder data = new StringBuilder();
            data.Append ( "PORT_TYPE       = '" + GetString(Port.PortType).Trim ( )     + "', " );
            data.Append ( "PORT_NO         = '" + GetString(Port.PortNo).Trim ( )     + "', " );
            data.Append ( "PORT_PARENT_ID  = '" + GetString(Port.PortParentID).Trim ( )      + "', " );
            data.Append ( "DEVICE_ID       = '" + GetString(Port.DeviceID).Trim ( )      + "', " );
            data.Append ( "DEVICE_TYPE     = '" + GetString(Port.DeviceType).Trim ( )       + "', " );
            data.Append ( "DEVICE_PARENT_ID= '" + GetString(Port.DeviceParentID).Trim ( )        + "', " );
            data.Append ( "PORT_ORG_NAME   = '" + GetString(Port.PortOrgName).Trim ( )        + "', " );
            data.Append ( "PORT_NAME       = '" + GetString(Port.PortName).Trim ( )      + "', " );
            data.Append ( "LOCAL_IP        = '" + GetString(Port.LocalIP).Trim ( )       + "', " );
            data.Append ( "LOCAL_PORT      = '" + GetString(Port.LocalPort).Trim ( )       + "', " );
            data.Append ( "LOCAL_PROTOCOL  = '" + GetString(Port.LocalProtocol).Trim ( )        + "', " );
            data.Append ( "DEST_IP         = '" + GetString(Port.DestIP).Trim ( )       + "', " );
            data.Append ( "DEST_PORT       = '" + GetString(Port.DestPort).Trim ( )       + "', " );
            data.Append ( "DEST_PROTOCOL   = '" + GetString(Port.DestProtocol).Trim ( )         + "', " );
            data.Append ( "PORT_MEMO       = '" + GetString(Port.PortMemo).Trim ( )      + "', " );
            data.Append ( "PORT_EX1        = '" + GetString(Port.PortEx1).Trim ( )       + "', " );
            data.Append ( "PORT_EX2        = '" + GetString(Port.PortEx2).Trim ( )       + "', " );
            data.Append ( "PORT_EX3        = '" + GetString(Port.PortEx3).Trim ( )       + "', " );
            data.Append ( "PORT_Ex4        = '" + GetString(Port.PortEx4).Trim ( )      + "', " );
            data.Append ( "PORT_Ex5        = '" + GetString(Port.PortEx5).Trim ( )      + "'  " );

            string query = "UPDATE VTS_PORT SET @DATA_VALUE WHERE PORT_ID = '"+GetString(Port.PortID)+"' ";
            query = query.Replace("@DATA_VALUE", data.ToString());
            ExecuteNonQuery(query);

            // Child rows of a REAL or NTXP port, the ones whose PORT_PARENT_ID is this port's ID,
            // get the number, name, connection fields, memo and EX fields copied down. Their type,
            // device and original-name columns keep their own values. PortType must not be null
            // here, and the child update runs even if the first update failed.
            if(Port.PortType.Equals("REAL") || Port.PortType.Equals("NTXP"))
            {
                query = "UPDATE VTS_PORT SET @DATA_VALUE WHERE PORT_PARENT_ID = '"+GetString(Port.PortID)+"' ";
                StringBuilder data2 = new StringBuilder();

                data2.Append ( "PORT_NO         = '" + GetString(Port.PortNo).Trim ( )     + "', " );
                data2.Append ( "PORT_NAME       = '" + GetString(Port.PortName).Trim ( )      + "', " );
                data2.Append ( "LOCAL_IP        = '" + GetString(Port.LocalIP).Trim ( )       + "', " );
                data2.Append ( "LOCAL_PORT      = '" + GetString(Port.LocalPort).Trim ( )       + "', " );
                data2.Append ( "LOCAL_PROTOCOL  = '" + GetString(Port.LocalProtocol).Trim ( )        + "', " );
                data2.Append ( "DEST_IP         = '" + GetString(Port.DestIP).Trim ( )       + "', " );
                data2.Append ( "DEST_PORT       = '" + GetString(Port.DestPort).Trim ( )       + "', " );
                data2.Append ( "DEST_PROTOCOL   = '" + GetString(Port.DestProtocol).Trim ( )         + "', " );
                data2.Append ( "PORT_MEMO       = '" + GetString(Port.PortMemo).Trim ( )      + "', " );
                data2.Append ( "PORT_EX1        = '" + GetString(Port.PortEx1).Trim ( )       + "', " );
                data2.Append ( "PORT_EX2        = '" + GetString(Port.PortEx2).Trim ( )       + "', " );
                data2.Append ( "PORT_EX3        = '" + GetString(Port.PortEx3).Trim ( )       + "', " );
                data2.Append ( "PORT_Ex4        = '" + GetString(Port.PortEx4).Trim ( )      + "', " );
                data2.Append ( "PORT_Ex5        = '" + GetString(Port.PortEx5).Trim ( )      + "'  " );

                query = query.Replace("@DATA_VALUE", data2.ToString());
                ExecuteNonQuery(query);
            }


        }
        /// <summary>
        /// 포트 프로토콜을 변경한다.
        /// </summary>
        /// <param name="device_id"></param>
        /// <param name="protocol"></param>
        internal void ReplaceDeviceProtocol ( string device_id, string protocol , string port ,  bool updatePorts)
        {
            int result = 0;
            OleDbCommand Command = new OleDbCommand ( );
            OleDbTransaction Tran ;
            try
            {
                // Opens once and runs every update in one transaction, so the device row and its
                // ports change together or, on any error, are rolled back. DEVICE_EX2 holds the
                // protocol and DEVICE_EX4 the port, the fields AddProbeDevice presets to "0" and
                // "23".
                DBConnection.Open ( );
                Tran = DBConnection.BeginTransaction ( );

                Command.Transaction = Tran;

                try
                {
                    // 디바이스 내부 프로토콜을 바꾼다.
                    Command.CommandText = "UPDATE VTS_DEVICE SET DEVICE_EX2 = '" + GetString(protocol) + "', DEVICE_EX4='"+GetString(port)+"' WHERE DEVICE_NO = '" + GetString(device_id) + "' ";
                    Command.Connection = DBConnection;
                    result += Command.ExecuteNonQuery();
                    // 관련된 해당 디바이스의 로컬 포트 객체의 프로토콜도 바꾼다.
                    if(updatePorts)
                    {
                        // With updatePorts, ports owned by the device and ports that list it as
                        // DEVICE_PARENT_ID, such as those from AddVtalPort, get the protocol in
                        // both LOCAL_PROTOCOL and PORT_EX2.
                        Command.CommandText = "UPDATE VTS_PORT SET LOCAL_PROTOCOL='"+GetString(protocol)+"' , PORT_EX2 = '"+GetString(protocol)+"' WHERE DEVICE_ID = '"+GetString(device_id)+"' ";
                        result += Command.ExecuteNonQuery();
                        Command.CommandText = "UPDATE VTS_PORT SET LOCAL_PROTOCOL='"+GetString(protocol)+"' , PORT_EX2 = '"+GetString(protocol)+"' WHERE DEVICE_PARENT_ID = '"+GetString(device_id)+"' ";
                        result += Command.ExecuteNonQuery();
                    }
                    Tran.Commit();
                }catch(Exception e1)
                {
                    System.Console.Out.WriteLine(e1.Message.ToString());
                    Tran.Rollback();
                }
            }catch(Exception e3)
            {
                result = 0;
                System.Console.Out.WriteLine(e3.Message.ToString());
            }
            finally
            {
                DBConnection.Close();
            }

        }

        /// <summary>
        /// 장비의 아이피를 변경한다.
        /// </summary>
        /// <param name="device_id"></param>
        /// <param name="replace_ip"></param>
        internal int ReplaceDeviceIP ( string device_id, string replace_ip)
        {
            // Returns the total number of rows changed by the three updates in one transaction.
            // For example, the device row, four owned ports and two ports listing it as
            // DEVICE_PARENT_ID give 7. Any failure rolls back and returns 0, and a device that
            // does not exist also gives 0.
            int result = 0;
            OleDbCommand Command = new OleDbCommand ( );
            OleDbTransaction Tran ;
            try
            {
                DBConnection.Open ( );
                Tran = DBConnection.BeginTransaction ( );

                Command.Transaction = Tran;

                try
                {
                    // 디바이스 내부 아이피를 바꾼다.
                    Command.CommandText = "UPDATE VTS_DEVICE SET DEVICE_IP = '" + GetString(replace_ip) + "' WHERE DEVICE_NO = '" + GetString(device_id) + "' ";
                    Command.Connection = DBConnection;
                    result += Command.ExecuteNonQuery();
                    // 관련된 해당 디바이스의 로컬 포트 객체의 포트도 바꾼다.
                    Command.CommandText = "UPDATE VTS_PORT SET LOCAL_IP = '"+GetString(replace_ip)+"' WHERE DEVICE_ID = '"+GetString(device_id)+"' ";
                    result += Command.ExecuteNonQuery();
                    Command.CommandText = "UPDATE VTS_PORT SET LOCAL_IP = '"+GetString(replace_ip)+"' WHERE DEVICE_PARENT_ID = '"+GetString(device_id)+"' ";
                    result += Command.ExecuteNonQuery();
                    Tran.Commit();
                }catch(Exception e1)
                {
                    result = 0;
                    System.Console.Out.WriteLine(e1.Message.ToString());
                    Tran.Rollback();
                }
            }catch(Exception e3)
            {
                result = 0;
                System.Console.Out.WriteLine(e3.Message.ToString());
            }
            finally
            {
                DBConnection.Close();
            }
            return result;
        }

        /// <summary>
        /// 최근 장비 인증 정보를 바꾼다.
        /// </summary>
        /// <param name="Device"></param>
        internal void ReplaceDeviceInfo ( DEVICE_INFO Device)
        {
            // Changes only the login ID, password and memo of the row matching DeviceNo; name, IP
            // and all other columns stay as stored.
            string query = "UPDATE VTS_DEVICE SET DEVICE_LOGIN_ID = '" +GetString(Device.DeviceLoginID)+ "', DEVICE_PASSWD = '"+GetString(Device.DevicePasswd)+"' "
                + ", DEVICE_MEMO = '" +GetString(Device.DeviceMemo)+ "' WHERE DEVICE_NO = '" + GetString(Device.DeviceNo) + "' ";

            ExecuteNonQuery(query);
        }

        /// <summary>
        /// 장비 이름 변경
        /// </summary>
        /// <param name="Device"></param>
        internal void RenameDeviceName ( DEVICE_INFO Device)
        {
            string query = "UPDATE VTS_DEVICE SET DEVICE_NAME = '" + GetString(Device.DeviceName) + "' "
                +"WHERE DEVICE_NO = '" + GetString(Device.DeviceNo) + "' ";
            ExecuteNonQuery(query);
        }

        /// <summary>
        /// 새로운 디바이스 아이디를 얻어낸다.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private string GetMaxDeviceNo(string type)
        {
            OleDbCommand command = new OleDbCommand();
            // Sets the start value by type prefix: 100000 for REAL and any unknown prefix, 300000
            // for NTXP, 500000 for VTAL. type needs at least four characters, or Substring throws
            // here, before the try.
            string result = "100000";
            if (type.Substring(0, 4) == "REAL")
                result = "100000";
            else if(type.Substring(0, 4) == "NTXP")
                result = "300000";
            else if (type.Substring(0, 4) == "VTAL")
                result = "500000";


            try
            {
                // MAX over the text column, limited to rows whose DEVICE_TYPE starts with the same
                // four characters. With no such row MAX gives one NULL, GetString throws, and the
                // default stays, so the first REAL device gets 100001. The text comparison follows
                // numeric order only while all IDs have the same number of digits.
                string query =
                    "SELECT MAX(DEVICE_NO) FROM VTS_DEVICE WHERE DEVICE_TYPE LIKE '" + GetString(type.Substring(0, 4)) + "%' ";

                command.Connection = DBConnection;
                command.CommandText = query;
                DBConnection.Open();
                OleDbDataReader reader = command.ExecuteReader();

                while (reader.Read())
                {
                    result = reader.GetString(0);
                }

                reader.Close();

            }
            catch (Exception e)
            {

            }
            finally
            {
                DBConnection.Close(); // 커넥션 종료
            }
            // Adds one to the largest number found. A non-numeric stored value makes int.Parse
            // throw out of this method, since the parse is outside the try.
            return (int.Parse(result) + 1).ToString();
        }

        /// <summary>
        /// 기타 정보를 넣는다.
        /// 
        /// </summary>
        /// <param name="info"></param>
        internal void SetInfo(string info)
        {

            // Keeps SYSTEM_INFO at a single row: every row is deleted, then one is inserted with
            // key 1. The two statements run separately, so if the insert fails the table is left
            // empty and GetInfo falls back to its default.
            string query = "DELETE FROM SYSTEM_INFO";
            ExecuteNonQuery(query);
            query = "INSERT INTO SYSTEM_INFO VALUES (1, '"+GetString(info)+"' )";
            ExecuteNonQuery(query);

        }
        internal string GetInfo ( string default_pwd )
        {
            // Starts from the caller's default, which is returned when the table is empty, the
            // value is NULL or the read fails. With several rows, the last one read wins.
            string info = default_pwd;
            OleDbCommand command = new OleDbCommand ( );
            
            // 커넥션 open
            try
            {
                string query = "SELECT PASSWORD FROM SYSTEM_INFO  ";
                command.Connection = DBConnection;
                command.CommandText = query;
                DBConnection.Open ( );
                OleDbDataReader reader = command.ExecuteReader ( );

                while ( reader.Read ( ) )
                {
                    info = reader.GetString ( 0 );
                }

                reader.Close ( );
            }
            catch ( Exception e )
            {
            }
            finally
            {
                DBConnection.Close ( ); // 커넥션 종료
            }
            return info;
        }

        /// <summary>
        /// 새로운 포트 아이디를 얻어낸다.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        internal string GetMaxPortNo(string type)
        {
            OleDbCommand command = new OleDbCommand();
            // Port IDs start from eight-digit values: 10000000 for REAL, 30000000 for NTXP and
            // 50000000 for VTAL, but 100000 for any other prefix. With no port of that type, the
            // first ID is the start plus one, for example 10000001 for REAL.
            string result = "100000";
            if (type.Substring(0, 4) == "REAL")
                result = "10000000";
            else if (type.Substring(0, 4) == "NTXP")
                result = "30000000";
            else if (type.Substring(0, 4) == "VTAL")
                result = "50000000";

            try
            {
                // Same text MAX and NULL fallback as GetMaxDeviceNo, filtered on PORT_TYPE. The
                // same four-character rule and parse behaviour apply.
                string query =
                    "SELECT MAX(PORT_ID) FROM VTS_PORT WHERE PORT_TYPE LIKE '" + GetString(type.Substring(0, 4)) + "%' ";

                command.Connection = DBConnection;
                command.CommandText = query;
                DBConnection.Open();
                OleDbDataReader reader = command.ExecuteReader();

                while (reader.Read())
                {
                    result = reader.GetString(0);
                }

                reader.Close();
            }
            catch (Exception e)
            {
            }
            finally
            {
                DBConnection.Close(); // 커넥션 종료
            }
            return (int.Parse(result) + 1).ToString();
        }

        /// <summary>
        /// 오브젝트를 변경한다.
        /// </summary>
        /// <param name="PDevice">상위 장비</param>
        /// <param name="Device"></param>
        internal void UpdateDeviceInfo ( DEVICE_INFO PDevice , DEVICE_INFO Device )
        {
            // The parent link is written into Device before the update. The row then gets Device's
            // name and PDevice's number as DEVICE_PARENT_NO, and errors are swallowed without
            // logging.
            Device.DeviceParentNo = PDevice.DeviceNo;
            try
            {
                string query = "UPDATE VTS_DEVICE SET  DEVICE_NAME='"
                    + GetString(Device.DeviceName) + "' , DEVICE_PARENT_NO = '"
                    +GetString(Device.DeviceParentNo) + "' WHERE DEVICE_NO = '"
                    +GetString(Device.DeviceNo) + "' ";
                OleDbCommand command = new OleDbCommand();
                command.Connection = DBConnection;
                DBConnection.Open ( );
                command.CommandText = query;
                command.ExecuteNonQuery();
            }
            catch(Exception e)
            {}
            finally
            {
                DBConnection.Close ( ); // 커넥션 종료
            }
        }

        /// <summary>
        /// 장비와 포트 스캔을 할때 Ex5를 "N" 으로 설정해 놓는다.
        /// </summary>
        internal void InitialDeviceInfo()
        {
            // Marks every device and port with EX5 = 'N'. This is the first half of a sweep with
            // GabbageDataRemove: any row whose EX5 is still 'N' when that runs is deleted. Both
            // updates share one open connection, so if the first fails the second is skipped.
            string query1 = "UPDATE VTS_DEVICE SET DEVICE_EX5 = 'N' ";
            string query2 = "UPDATE VTS_PORT   SET PORT_EX5\t= 'N' ";

            // 커넥션 open
            try
            {
                OleDbCommand command = new OleDbCommand();
                command.Connection = DBConnection;
                command.CommandText = query1;
                DBConnection.Open ( );
                command.ExecuteNonQuery();
                command.CommandText = query2;
                command.ExecuteNonQuery();
            }
            catch(Exception e)
            {}
            finally
            {
                DBConnection.Close(); // 커넥션 종료
            }
        }


        internal void GabbageDataRemove ( )
        {
            // Deletes the devices and ports still marked 'N'. Rows from AddProbeDevice carry the
            // list item's tag in EX5, and rows from AddProbeManualDevice carry "1", so new rows
            // survive unless that value is N. If the device delete fails, the port delete is
            // skipped.
            string query1 = "DELETE FROM VTS_DEVICE WHERE DEVICE_EX5 = 'N' ";
            string query2 = "DELETE FROM VTS_PORT   WHERE PORT_EX5   = 'N' ";

            // 커넥션 open
            try
            {
                OleDbCommand command = new OleDbCommand();
                command.Connection = DBConnection;
                command.CommandText = query1;
                DBConnection.Open ( );
                command.ExecuteNonQuery();
                command.CommandText = query2;
                command.ExecuteNonQuery();
            }
            catch(Exception e)
            {}
            finally
            {
                DBConnection.Close(); // 커넥션 종료
            }
        }
        /// <summary>
        /// 장비 유형별로 디바이스 리스트를 가져온다.
        /// </summary>
        /// <param name="DeviceType">RealVTS, VTAL, Node, ROOT </param>
        /// <returns></returns>
        internal ArrayList GetDeviceList(string DeviceType)
        {
            // Filters on the first four characters of DeviceType as a prefix, so REAL and REAL_DEV
            // both list REAL_DEV and REAL_GRP rows; a value shorter than four characters throws.
            // Rows come sorted by type descending, then by name, in the column order
            // GetDeviceResult reads by position.
            string query =
                "SELECT DEVICE_NO, DEVICE_PARENT_NO, DEVICE_TYPE, DEVICE_NAME, DEVICE_ORG_NAME, " +
                "DEVICE_IP, DEVICE_MAC, DEVICE_VER, DEVICE_MEMO, DEVICE_LOGIN_ID, DEVICE_PASSWD, " +
                "DEVICE_EX1, DEVICE_EX2, DEVICE_EX3, DEVICE_EX4, DEVICE_EX5, " +
                "CLS_VTS_IP, CLS_VTS_PORT, CLS_VTS_LOGIN_ID, CLS_VTS_PWD, CLS_VTS_PORT_01, CLS_VTS_PORT_02, " +
                "CLS_VTS_A, CLS_VTS_B, IS_ON_PORT, CLS_EX1, CLS_EX2, CLS_EX3 " +
                "FROM VTS_DEVICE " +
				"WHERE DEVICE_TYPE LIKE '"+ GetString(DeviceType.Substring(0, 4)) +"%' " +
                "ORDER BY DEVICE_TYPE DESC, DEVICE_NAME ASC ";

            return GetDeviceResult(query);
        }

        /// <summary>
        /// 포트를 지운다.
        /// </summary>
        /// <param name="PortID"></param>
        internal void RemovePort(string PortID)
        {
            // Deletes the port, then the ports whose PORT_PARENT_ID is its ID, one level deep
            // only. Each delete runs on its own, so the second still runs if the first fails.
            string query1 = "DELETE FROM VTS_PORT WHERE PORT_ID = '"+GetString(PortID)+"' ";
            ExecuteNonQuery(query1);


            string query3 = "DELETE FROM VTS_PORT WHERE PORT_PARENT_ID = '"+GetString(PortID)+"' ";
            ExecuteNonQuery(query3);
        }
        
        /// <summary>
        /// 장비와 그에 추속된 포트를 지운다.
        /// </summary>
        /// <param name="DeviceID"></param>
        internal void RemoveDevice(string DeviceID)
        {
            // Removes ports that name the device as DEVICE_PARENT_ID, then the ports it owns, then
            // the device row. Each statement runs separately, outside any transaction, so a
            // failure part way leaves the earlier deletes in place. Devices whose DEVICE_PARENT_NO
            // is this device are not touched.
            string query1 = "DELETE FROM VTS_PORT WHERE DEVICE_PARENT_ID = '"+GetString(DeviceID)+"' ";
            ExecuteNonQuery(query1);

            string query2 = "DELETE FROM VTS_PORT WHERE DEVICE_ID = '"+GetString(DeviceID)+"' ";
            ExecuteNonQuery(query2);

            string query4 = "DELETE FROM VTS_DEVICE WHERE DEVICE_NO= '"+GetString(DeviceID)+"' ";
            ExecuteNonQuery(query4);


        }
        
        
        internal void RemoveDevicePort(string DeviceNo )
        {
            // Same two port deletes as RemoveDevice, keeping the device row.
            // Add_GetParameterByManual uses it to clear ports before it generates new ones.
            string query2 = "DELETE FROM VTS_PORT WHERE DEVICE_ID = '"+GetString(DeviceNo)+"' ";
            ExecuteNonQuery(query2);

            string query3 = "DELETE FROM VTS_PORT WHERE DEVICE_PARENT_ID  = '"+GetString(DeviceNo)+"' ";

            ExecuteNonQuery(query3);
        }
        /// <summary>
        /// Query에 해당하는 Insert,DELETE ,UPDATE 문을 실행한다.
        /// </summary>
        /// <param name="Query"></param>
        private void ExecuteNonQuery ( string Query )
        {
            // Runs one statement: opens the connection, runs the statement, closes it. Errors are
            // printed, not thrown, and the affected row count is dropped, so callers cannot tell
            // success from failure; ExecuteNonQueryEx is the variant that reports it.
            OleDbCommand cmd = new OleDbCommand ( );
            try
            {
                cmd.Connection = DBConnection;
                DBConnection.Open ( );
                cmd.CommandText = Query;

                cmd.ExecuteNonQuery ( );
            }
            catch(Exception e)
            {
                System.Console.Out.WriteLine(e.Message.ToString());
            }
            finally
            {
                DBConnection.Close(); // 커넥션 종료
            }
        }

        /// <summary>
        /// 장비의 포트 목록을 얻어낸다.
        /// </summary>
        /// <returns></returns>
        internal ArrayList GetDevicePort ( string device_id)
        {
            // SELECT * makes GetPortResult's positions follow the table's own column order. Rows
            // are sorted by PORT_ID.
            string query = "SELECT * FROM VTS_PORT WHERE DEVICE_ID = '" + GetString(device_id) + "' ORDER BY PORT_ID";
            return GetPortResult(query);
        }
        /// <summary>
        /// 질의를 넘긴다
        /// </summary>
        /// <param name="str"></param>
        public void Execute(string str)
        {
            // Runs the caller's statement as given, with no quote doubling, through
            // ExecuteNonQuery, so failures are only printed.
            ExecuteNonQuery(str);
        }

        internal DEVICE_INFO GetDeviceInfo ( string Device_ID)
        {
             // Uses the same column list as GetDeviceList, matched on DEVICE_NO; only the first
             // row is used.
             string query =
                "SELECT DEVICE_NO, DEVICE_PARENT_NO, DEVICE_TYPE, DEVICE_NAME, DEVICE_ORG_NAME, " +
                "DEVICE_IP, DEVICE_MAC, DEVICE_VER, DEVICE_MEMO, DEVICE_LOGIN_ID, DEVICE_PASSWD, " +
                "DEVICE_EX1, DEVICE_EX2, DEVICE_EX3, DEVICE_EX4, DEVICE_EX5, " +
                "CLS_VTS_IP, CLS_VTS_PORT, CLS_VTS_LOGIN_ID, CLS_VTS_PWD, CLS_VTS_PORT_01, CLS_VTS_PORT_02, " +
                "CLS_VTS_A, CLS_VTS_B, IS_ON_PORT, CLS_EX1, CLS_EX2, CLS_EX3 " +
				"FROM VTS_DEVICE " +
                "WHERE DEVICE_NO='" +GetString(Device_ID)+"' ";
            // A device that is not there (or a failed read) gives an empty DEVICE_INFO (DeviceNo null).
            ArrayList List = GetDeviceResult(query);
            return List.Count > 0 ? (DEVICE_INFO) List[0] : new DEVICE_INFO();
        }

		/// <summary>
		/// 장비를 추가한다. 리스트뷰 아이템으로 ....
		/// </summary>
		/// <param name="Item"></param>
        internal DEVICE_INFO AddProbeDevice ( System.Windows.Forms.ListViewItem Item  )
        {
            // Builds a REAL_DEV record from a list row without storing it; the caller stores it
            // with AddDevice. Sub-items are read as 0 original name, 1 IP, 2 version and 3 MAC,
            // and the item's Tag goes into DeviceEx5.
            DEVICE_INFO device = new DEVICE_INFO();
			try
			{
				ArrayList DeviceList = GetDeviceList("REAL");
				device.DeviceMac = Item.SubItems[3].Text;
				device.DeviceIP = Item.SubItems[1].Text;
				device.DeviceType = "REAL_DEV";
				device.DeviceVer = Item.SubItems[2].Text;

				// An existing REAL device with the same IP makes this return an empty record with
				// DeviceNo null. A REAL device stored with a null IP throws here and also ends in
				// an empty record.
				for(int i=0; i<DeviceList.Count; i++)
				{
					DEVICE_INFO info = (DEVICE_INFO)DeviceList[i];
					if(info.DeviceIP.Equals(device.DeviceIP) )
					{
						// 이미 존제하는 디바이스이다.
						return new DEVICE_INFO();
					}
				}
				// The number comes only from the current maximum, so each record must be stored
				// with AddDevice before the next one is built, or both get the same DeviceNo.
				device.DeviceNo = GetMaxDeviceNo("REAL");
				device.DeviceParentNo = "10000";
				device.DeviceOrgName = Item.SubItems[0].Text;
				device.DeviceName = CMSystem.FindDeviceName(Item.SubItems[0].Text, "REAL", DeviceList);
				device.DeviceType = "REAL_DEV";
				device.DeviceLoginID  = "root" ;
				device.DevicePasswd  = "root";
				// EX2 and EX4 are the protocol and port fields that ReplaceDeviceProtocol writes,
				// preset here to "0" and "23". The parent number 10000 and the login values are
				// fixed defaults.
				device.DeviceEx2 =  "0";
				device.DeviceEx4 =  "23";
				device.DeviceEx5 =  Item.Tag.ToString();
			}
			catch(Exception e)
			{
				// Any exception, such as a row with fewer than four sub-items or a null Tag, gives
				// an empty record.
				device = new DEVICE_INFO();
			}
			return device;
        }

		/// <summary>
		/// 리스트뷰를 이용하여 수동으로 장비를 추가한다. 
		/// </summary>
		/// <param name="Item"></param>
		/// <returns></returns>
        internal DEVICE_INFO AddProbeManualDevice ( System.Windows.Forms.ListViewItem Item  )
        {
            // Builds the same record as AddProbeDevice, but skips the duplicate-IP check and sets
            // DeviceEx5 to "1" instead of the item's Tag, so a device already stored under the
            // same IP is built again.
            DEVICE_INFO device = new DEVICE_INFO();
			try
			{
				ArrayList DeviceList = GetDeviceList("REAL");
				device.DeviceMac = Item.SubItems[3].Text;
				device.DeviceIP = Item.SubItems[1].Text;
				device.DeviceType = "REAL_DEV";
				device.DeviceVer = Item.SubItems[2].Text;
				device.DeviceNo = GetMaxDeviceNo("REAL");
				device.DeviceParentNo = "10000";
				device.DeviceOrgName = Item.SubItems[0].Text;
				device.DeviceName = CMSystem.FindDeviceName(Item.SubItems[0].Text, "REAL", DeviceList);
				device.DeviceType = "REAL_DEV";
				device.DeviceLoginID  = "root" ;
				device.DevicePasswd  = "root";
				device.DeviceEx2 =  "0";
				device.DeviceEx4 =  "23";
				device.DeviceEx5 =  "1";
			}
			catch(Exception e)
			{
				device = new DEVICE_INFO();
			}
			return device;
        }
		/// <summary>
		/// 디바이스를 넣는다.
		/// </summary>
		/// <param name="Device"></param>
		internal void AddDevice ( DEVICE_INFO Device )
        {
            // Stores all sixteen device fields, null ones as '', and writes '' to the twelve
            // cluster columns, so GetDeviceResult later reads IsCluster as false. DeviceNo must
            // already be set, for example by AddProbeDevice, and any error is swallowed.
            string query = "INSERT INTO VTS_DEVICE (DEVICE_NO, DEVICE_PARENT_NO, DEVICE_TYPE, DEVICE_NAME, DEVICE_ORG_NAME, " 
							+ "DEVICE_IP, DEVICE_MAC, DEVICE_VER, DEVICE_MEMO, DEVICE_LOGIN_ID, DEVICE_PASSWD, "
							+ "DEVICE_EX1, DEVICE_EX2, DEVICE_EX3, DEVICE_EX4, DEVICE_EX5, "
                            + "CLS_VTS_IP, CLS_VTS_PORT, CLS_VTS_LOGIN_ID, CLS_VTS_PWD, CLS_VTS_PORT_01, CLS_VTS_PORT_02, " +
                            "CLS_VTS_A, CLS_VTS_B, IS_ON_PORT, CLS_EX1, CLS_EX2, CLS_EX3 ) " +
							" VALUES ( @DATA_VALUE ) ";

			OleDbCommand command = new OleDbCommand();
			// 커넥션 open
			try
			{
                command.Connection = DBConnection;
				DBConnection.Open();

                StringBuilder data = new StringBuilder();
                data.Append("'" + GetString(Device.DeviceNo).Trim() + "',");
                data.Append("'" + GetString(Device.DeviceParentNo).Trim() + "',");
                data.Append("'" + GetString(Device.DeviceType).Trim() + "',");
                data.Append("'" + GetString(Device.DeviceName).Trim() + "',");
                data.Append("'" + GetString(Device.DeviceOrgName).Trim() + "',");
                data.Append("'" + GetString(Device.DeviceIP).Trim() + "',");
                data.Append("'" + GetString(Device.DeviceMac).Trim() + "',");
                data.Append("'" + GetString(Device.DeviceVer).Trim() + "',");
                data.Append("'" + GetString(Device.DeviceMemo).Trim() + "',");
                data.Append("'" + GetString(Device.DeviceLoginID).Trim() + "',");
                data.Append("'" + GetString(Device.DevicePasswd).Trim() + "',");
                data.Append("'" + GetString(Device.DeviceEx1).Trim() + "',");
                data.Append("'" + GetString(Device.DeviceEx2).Trim() + "',");
                data.Append("'" + GetString(Device.DeviceEx3).Trim() + "',");
                data.Append("'" + GetString(Device.DeviceEx4).Trim() + "',");
                data.Append("'" + GetString(Device.DeviceEx5).Trim() + "',");
                data.Append("'', ");
                data.Append("'', ");
                data.Append("'', ");
                data.Append("'', ");
                data.Append("'', ");
                data.Append("'', ");
                data.Append("'', ");
                data.Append("'', ");
                data.Append("'', ");
                data.Append("'', ");
                data.Append("'', ");
                data.Append("''  ");

                query = query.Replace("@DATA_VALUE", data.ToString());
                command.CommandText = query;
                command.ExecuteNonQuery();
			}
			catch(Exception e)
			{}
			finally
			{
				DBConnection.Close(); // 커넥션 종료
			}
        }

        /// <summary>
        /// 그룹이나 기타 장비를 원하는 이름으로 추가한다.
        /// </summary>
        /// <param name="isDevice"></param>
        internal DEVICE_INFO AddDevice ( bool isDevice, DEVICE_INFO Device )
        {
             // 리스트에 존재하는 등록 번호를 찾고,기반으로 하나더 추가해서 뿌린다.
            string DeviceType = Device.DeviceType.Substring ( 0 , 4 );
            // Device is the parent: its number becomes DEVICE_PARENT_NO, and its first four type
            // characters start the new type. Example: a parent of type REAL_GRP with isDevice true
            // gives a REAL_DEV row named from "New Device"; with false it gives a REAL_GRP row
            // named from "New Group".
            string device_name = "New Group";
            string device_no = "";

            if ( isDevice)
            {
                DeviceType += "_DEV";
                device_name = "New Device";
            }
            else
                DeviceType += "_GRP";

            // The name is chosen by CMSystem.FindDeviceName against the stored rows of that
            // prefix, and the number by GetMaxDeviceNo. GetDeviceList and GetMaxDeviceNo each open
            // and close the connection, so both run before it is opened below.
            ArrayList DeviceList = GetDeviceList ( DeviceType );
            device_name = CMSystem.FindDeviceName ( device_name , DeviceType.Substring ( 0 , 4 ) , DeviceList );
            device_no = GetMaxDeviceNo ( Device.DeviceType.Substring ( 0 , 4 ) );


            string query = "INSERT INTO VTS_DEVICE (DEVICE_NO, DEVICE_PARENT_NO, DEVICE_TYPE, DEVICE_NAME, DEVICE_ORG_NAME, "
                            + "DEVICE_IP, DEVICE_MAC, DEVICE_VER, DEVICE_MEMO, DEVICE_LOGIN_ID, DEVICE_PASSWD, "
                            + "DEVICE_EX1, DEVICE_EX2, DEVICE_EX3, DEVICE_EX4, DEVICE_EX5, "
                            + "CLS_VTS_IP, CLS_VTS_PORT, CLS_VTS_LOGIN_ID, CLS_VTS_PWD, CLS_VTS_PORT_01, CLS_VTS_PORT_02, " +
                            "CLS_VTS_A, CLS_VTS_B, IS_ON_PORT, CLS_EX1, CLS_EX2, CLS_EX3 ) " +
                            " VALUES ( @DATA_VALUE ) ";

            OleDbCommand command = new OleDbCommand ( );
            // 커넥션 open
            try
            {
                command.Connection = DBConnection;
                DBConnection.Open ( );

                StringBuilder data = new StringBuilder ( );
                data.Append ( "'" + GetString(device_no).Trim ( ) + "'," );
                data.Append ( "'" + GetString(Device.DeviceNo).Trim ( ) + "'," );
                data.Append ( "'" + GetString(DeviceType).Trim ( ) + "'," );
                data.Append ( "'" + GetString(device_name).Trim ( ) + "'," );
                data.Append ( "'" + "".Trim ( ) + "'," );
                data.Append ( "'" + "".Trim ( ) + "'," );
                data.Append ( "'" + "".Trim ( ) + "'," );
                data.Append ( "'" + "".Trim ( ) + "'," );
                data.Append ( "'" + "".Trim ( ) + "'," );
                // Login ID and password come from the parent, or a fixed default when the parent's
                // are null. EX1 to EX5 are copied from the parent, while original name, IP, MAC,
                // version and memo are left empty.
                data.Append ( "'" + GetString(Device.DeviceLoginID,"root").Trim ( ) + "'," );
                data.Append ( "'" + GetString(Device.DevicePasswd,"root").Trim ( ) + "'," );
                data.Append ( "'" + GetString(Device.DeviceEx1).Trim ( ) + "'," );
                data.Append ( "'" + GetString(Device.DeviceEx2).Trim ( ) + "'," );
                data.Append ( "'" + GetString(Device.DeviceEx3).Trim ( ) + "'," );
                data.Append ( "'" + GetString(Device.DeviceEx4).Trim ( ) + "'," );
                data.Append ( "'" + GetString(Device.DeviceEx5).Trim ( ) + "'," );
                data.Append ( "'', " );
                data.Append ( "'', " );
                data.Append ( "'', " );
                data.Append ( "'', " );
                data.Append ( "'', " );
                data.Append ( "'', " );
                data.Append ( "'', " );
                data.Append ( "'', " );
                data.Append ( "'', " );
                data.Append ( "'', " );
                data.Append ( "'', " );
                data.Append ( "''  " );

                query = query.Replace ( "@DATA_VALUE" , data.ToString ( ) );
                command.CommandText = query;
                command.ExecuteNonQuery ( );
            }
            catch ( Exception e )
            { }
            finally
            {
                DBConnection.Close ( ); // 커넥션 종료
            }

            
            // A failed insert gives an empty DEVICE_INFO (DeviceNo null).
            return GetDeviceInfo(device_no);

        }
        /// <summary>
        /// Prepares a value for a single-quoted SQL literal: single quotes are doubled, so a'b
        /// becomes a''b, and null becomes ''.
        /// </summary>
        private string GetString ( string str )
        {
            if ( str == null )
                return "";
            else
                return str.Replace ( "'" , "''" ) ;
        }

        /// <summary>
        /// A null str gives the replacement unchanged, without quote doubling; non-null values are
        /// escaped as in the one-argument form.
        /// </summary>
        private string GetString ( string str ,string replace)
        {
            if ( str == null )
                return replace ;
            else
                return str.Replace ( "'" , "''" );
        }
        #region BI he 적용..
        
        /// <summary>
        /// 질의를 넘긴다
        /// </summary>
        /// <param name="str"></param>
        public bool ExecuteEx(string str)
        {
            // Returns true only when the statement changed at least one row. Zero rows, such as a
            // DELETE that matches nothing, and any error both give false.
            return ExecuteNonQueryEx(str);
        }

        private bool ExecuteNonQueryEx ( string Query )
        {
            int result = 0;
            OleDbCommand cmd = new OleDbCommand ( );
            try
            {
                cmd.Connection = DBConnection;
                DBConnection.Open ( );
                cmd.CommandText = Query;

                result = cmd.ExecuteNonQuery ( );
            }
			catch(Exception e)
			{
				// The return inside catch still runs finally, so the connection is closed on this
				// path too.
				return false;
			}
            finally
            {
                DBConnection.Close(); // 커넥션 종료
            }
            if ( result > 0 )
            {
                return true;
            }
            else
            {
                return false;
            }
        }


      
        public ArrayList GetExportDevice ( )
        {
            // Lists every device of every type, in the column order GetDeviceResult expects and
            // with the same sort as GetDeviceList.
            string query =
               "SELECT DEVICE_NO, DEVICE_PARENT_NO, DEVICE_TYPE, DEVICE_NAME, DEVICE_ORG_NAME, " +
               "DEVICE_IP, DEVICE_MAC, DEVICE_VER, DEVICE_MEMO, DEVICE_LOGIN_ID, DEVICE_PASSWD, " +
               "DEVICE_EX1, DEVICE_EX2, DEVICE_EX3, DEVICE_EX4, DEVICE_EX5, " +
               "CLS_VTS_IP, CLS_VTS_PORT, CLS_VTS_LOGIN_ID, CLS_VTS_PWD, CLS_VTS_PORT_01, CLS_VTS_PORT_02, " +
               "CLS_VTS_A, CLS_VTS_B, IS_ON_PORT, CLS_EX1, CLS_EX2, CLS_EX3 " +
               "FROM VTS_DEVICE " +
               "ORDER BY DEVICE_TYPE DESC, DEVICE_NAME ASC ";

            return GetDeviceResult ( query );
        }

        /// <summary>
        /// 전체 포트 목록을 얻어낸다.
        /// </summary>
        /// <returns></returns>
        public ArrayList GetExportPort ( )
        {
            // Lists all ports sorted by PORT_ID, read by table column position as in
            // GetDevicePort.
            string query = "SELECT * FROM VTS_PORT   ORDER BY PORT_ID";
            return GetPortResult ( query );
        }

		#endregion

	} //end of class : CMConnection
} //end of namespace
