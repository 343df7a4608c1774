using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DalvaNor
{
    /// <summary>
    /// UDP Multicast Class
    /// </summary>
    public class DalvaNorNonSyncSocket
    {
        // ArrayList array

        private ArrayList List;

        // ManualResetEvent instances signal completion.

        private ManualResetEvent sendDone =

            new ManualResetEvent(false);

        private ManualResetEvent receiveDone =

            new ManualResetEvent(false);

        public DalvaNorNonSyncSocket()
        {
            // Created once per instance. Records from every StartClient call accumulate here.
            List = new ArrayList();
        }

        /// <summary>
        /// Get Return Data
        /// </summary>
        /// <returns>Socket Data(Use SocketData.data IP Address in SocketData.ip)</returns>
        public ArrayList GetList()
        {
            // Returns the live list, not a copy. Later StartClient calls keep adding to it.
            return List;
        }

        /// <summary>
        /// Starting Send And Receive
        /// </summary>
        /// <param name="host">Multicast IP</param>
        /// <param name="data">Destinatnion Data</param>
        /// <param name="lengths">Data Length</param>
        public void StartClient(string host, byte[] data, int lengths)
        {
            // Serialises StartClient calls, because the two ManualResetEvent fields are shared
            // by every call on this instance.
            lock (this)
            {
                try
                {
                    // Cleared here, as an earlier call on this instance has set them.
                    sendDone.Reset();
                    receiveDone.Reset();

                    // Establish the remote endpoint for the socket.

                    IPAddress Address = IPAddress.Parse(host);

                    // Same UDP port that DalvaNorSocket uses for its multicast discovery.
                    IPEndPoint remoteEP = new IPEndPoint(Address, 2362);

                    // Create a UDP socket.

                    Socket client = new Socket(AddressFamily.InterNetwork,

                        SocketType.Dgram, ProtocolType.Udp);

                    // Connect to the remote endpoint.

                    // Mono completes a UDP BeginConnect at once without calling back or keeping
                    // the remote endpoint, so the socket is connected directly.
                    client.Connect(remoteEP);

                    // Send the data to the remote device.

                    Send(client, data, lengths);

                    sendDone.WaitOne();

                    // Receive the response from the remote device.

                    Receive(client);

                    // Waits at most 1000 ms and ignores the result. Whatever has reached List by
                    // then is what the caller sees.
                    receiveDone.WaitOne(1000, false);

                    // Release the socket.

                    client.Shutdown(SocketShutdown.Both);

                    // Any receive still pending then completes with an error, which
                    // ReceiveCallback catches and logs.
                    client.Close();

                }

                catch (Exception e)
                {

                    Console.WriteLine(e.ToString());

                }
            }
        }

        /// <summary>
        /// Starts the first read. ReceiveCallback re-arms itself, so reads continue until an empty
        /// datagram arrives or the socket is closed.
        /// </summary>
        private void Receive(Socket client)
        {

            try
            {

                // Create the state object.

                StateObject state = new StateObject();

                state.workSocket = client;

                // Begin receiving the data from the remote device.

                client.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0,

                    new AsyncCallback(ReceiveCallback), state);

            }

            catch (Exception e)
            {

                Console.WriteLine(e.ToString());
            }
        }

        private void ReceiveCallback(IAsyncResult ar)
        {

            try
            {

                // Retrieve the state object and the client socket

                // from the asynchronous state object.

                StateObject state = (StateObject)ar.AsyncState;

                Socket client = state.workSocket;

                int bytesRead = client.EndReceive(ar);

                if (bytesRead > 0)
                {
                    SocketData data = new SocketData();
                    // On a connected socket, RemoteEndPoint is the endpoint passed to
                    // BeginConnect, not the sender of each datagram.
                    data.ip = ((IPEndPoint)client.RemoteEndPoint).Address.ToString();
                    // A copy of the bytes received, as the next receive reuses the buffer.
                    byte[] received = new byte[bytesRead];
                    Array.Copy(state.buffer, received, bytesRead);
                    data.data = received;

                    // Get the rest of the data.

                    client.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0,

                        new AsyncCallback(ReceiveCallback), state);
                    Console.WriteLine(Encoding.Default.GetString(state.buffer));
                    List.Add(data);
                }
                else
                {

                    // Signal that all bytes have been received.

                    receiveDone.Set();
                }
            }

            catch (Exception e)
            {

                Console.WriteLine(e.ToString());

            }
        }

        /// <summary>
        /// lengths counts bytes from the start of SendDatas and must not exceed its length. There
        /// is no try here, so errors reach StartClient's catch.
        /// </summary>
        private void Send(Socket client, byte[] SendDatas, int lengths)
        {

            // Begin sending the data to the remote device.

            client.BeginSend(SendDatas, 0, lengths, 0,

                new AsyncCallback(SendCallback), client);

        }

        /// <summary>
        /// sendDone is set only when EndSend succeeds.
        /// </summary>
        private void SendCallback(IAsyncResult ar)
        {

            try
            {

                // Retrieve the socket from the state object.

                Socket client = (Socket)ar.AsyncState;

                // Complete sending the data to the remote device.

                client.EndSend(ar);

                // Signal that all bytes have been sent.

                sendDone.Set();

            }

            catch (Exception e)
            {

                Console.WriteLine(e.ToString());

            }

        }
    }

    /// <summary>
    /// One instance per Receive call. Every chained BeginReceive reuses the same 1024-byte buffer.
    /// </summary>
    internal class StateObject
    {
        // Size of receive buffer.
        public const int BufferSize = 1024;

        // Receive buffer.
        public byte[] buffer = new byte[BufferSize];

        // Received data string.
        public StringBuilder sb = new StringBuilder();

        // Client socket.
        public Socket workSocket = null;
    }
}
