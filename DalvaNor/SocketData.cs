namespace DalvaNor
{
    /// <summary>
    /// Class for Multicast Send And Receive
    /// </summary>
    class SocketData
    {
        private byte[] _data;
        public SocketData()
        {
        }
        /// <summary>
        /// Response IPAddress
        /// </summary>
        public string ip;
        /// <summary>
        /// Response ADDP Data
        /// </summary>
        public byte[] data
        {
            // Returns a new array with the bytes before the first zero byte, and copies again on
            // every read. If _data holds no zero byte, all of it is returned.
            get
            {
                int length = _data.Length;

                for (int i = 0; i < _data.Length; i++)
                {
                    if (_data[i] == 0)
                    {
                        length = i;
                        break;
                    }
                }

                byte[] newData = new byte[length];
                for (int i = 0; i < length; i++)
                {
                    newData[i] = _data[i];
                }

                return newData;
            }
            // Keeps the caller's array itself, not a copy.
            set { _data = value; }
        }
    }
}
