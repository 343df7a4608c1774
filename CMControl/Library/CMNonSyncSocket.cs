/*
 * Sends a fixed 14-byte request over UDP to one fixed host and port, waits up to 1.5 seconds for a
 * reply, and appends the reply buffer to a list that the instance keeps across calls.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace CMControl.Library
{
    public class CMNonSyncSocket
    {
      ArrayList List;

      public CMNonSyncSocket()
      {
        List = new ArrayList();
      }

      private void GetPacket(ArrayList AddrList)
      {
        Socket LocalSock     = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

        byte[] RequestPacket = new byte[14]{0x44,0x49,0x47,0x49,0x00,0x01,0x00,0x06,0xff,0xff,0xff,0xff,0xff,0xff};

        try
        {
          // 호스트 정보, 포트 정보
          LocalSock.Connect(IPAddress.Parse("192.168.100.126"), 2362);
          // The timeout is in milliseconds; if no reply arrives in time, Receive throws and the
          // catch prints the error, so nothing is added to the list.
          LocalSock.ReceiveTimeout = 1500;

          // Request Packet 송신
          LocalSock.Send(RequestPacket, SocketFlags.None);

          // 수신 버퍼 생성
          byte[] Response  = new byte[1024];
          LocalSock.Receive(Response);
          // The whole 1024-byte buffer is stored, including unfilled trailing zeros, because the
          // received byte count is not kept.
          List.Add(Response);

          System.Console.WriteLine(Encoding.Default.GetString(Response));
          
        }
        catch (Exception ex)
        {
          System.Console.WriteLine(ex.ToString());
        }
        finally
        {
          // This runs on both success and failure, so the socket is always closed.
          LocalSock.Close();
        }
      }
    }
}
