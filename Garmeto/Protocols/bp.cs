using System;
using System.Net.Sockets;
using System.Text;
using System.ComponentModel;
using System.Security;

#if UNIX
#else
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
#endif

using Garmeto;

namespace Garmeto.Protocols
{
    // handles SSH component licensing.
    class bp : LicenseProvider
    {
        int FindItemInBuf(byte[] buf, byte value)
        {
            for (int i = 0; i < buf.Length; i++)
            {
                if (buf[i] == value)
                    return i;
            }
            return -1;
        }
        protected bool IsKeyValid(string key, Type type)
        {
            ulong checksum = 0;

            try
            {
                byte[] buf = System.Text.Encoding.ASCII.GetBytes(key.ToCharArray());
                byte[] cross = System.Text.Encoding.ASCII.GetBytes("2PA3QC4RE5WG6XH7YJ8ZL9NBDFKMSTUV".ToCharArray());
                byte nib1, nib0;
                int n, n2, a;
                for (int i = 18; i >= 0; i--)
                {
                    if (buf[i] != 0x2D) //skip the "-" seperators
                    {
                        nib1 = buf[i--];
                        nib0 = buf[i--];
                        //find the n and n2 values of the byte
                        n = FindItemInBuf(cross, nib1);
                        n2 = FindItemInBuf(cross, nib0);
                        if (n > 0x2D || n2 > 0x2C) return false;
                        //create the byte's value based in n and n2
                        a = (n + n2) % 32;
                        checksum *= 0x100;
                        checksum += (ulong)a;
                        nib1 = buf[i--];
                        nib0 = buf[i--];
                        //find the n and n2 values of the byte
                        n = FindItemInBuf(cross, nib1);
                        n2 = FindItemInBuf(cross, nib0);
                        if (n > 0x2D || n2 > 0x2C) return false;
                        //create the byte's value based in n and n2
                        a = (n + n2) % 32;
                        checksum += (ulong)a * 0x10;
                    }
                }
            }
            catch
            {
                return false;
            }

            if (key.Length != 19) return false; // we don't have a valid key

            if (checksum != 1340445039) return false; // checksum is invalid

            return true; // everything checked out fine, the key is valid
        }
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            try
            {
                License lic;

                Garmeto.Client.SSH ssh = (Garmeto.Client.SSH)instance;
                string key = ssh.LicenseKey;

                if (context != null && context.UsageMode == LicenseUsageMode.Runtime)
                {
                    if (key == null || key.Length == 0)
                    {
                        key = context.GetSavedLicenseKey(type, null);
                    }
                }

                if (key == null || key.Length == 0)
                {
                    string regPath = "Software\\Garmeto!\\solmenix";

                    regPath += Garmeto.Protocols.SSH.ComponentName;
                    Microsoft.Win32.RegistryKey rk;
                    rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(regPath);
                    if (rk != null)
                    {
                        key = (string)rk.GetValue("License");
                        rk.Close();
                    }
                }

                try
                {
                    lic = new KeyLicense(key);
                    if (!IsKeyValid(key, type))
                        lic = null;
                }
                catch (Exception)
                {
                    lic = null;
                }

                if (lic == null)
                {
                    if (ssh.ShowAbout)
                    {
                        NagScreen ns = new NagScreen(Garmeto.Protocols.SSH.ComponentName, Garmeto.Protocols.SSH.ComponentVersion, false);
                        ns.button3.Text = "Exit";
                        ns.ShowDialog();
                    }
                }
                else
                {
                    if (context != null && context.UsageMode == LicenseUsageMode.Runtime)
                    {
                        context.SetSavedLicenseKey(type, key);
                    }
                }
                return lic;
            }
            catch
            {
            }
            return null;
        }

        internal class KeyLicense : License
        {
            internal string m_LicenseKey;
            internal KeyLicense(string LicenseKey)
            {
                m_LicenseKey = LicenseKey;
            }
            public override void Dispose()
            {
            }

            public override string LicenseKey
            {
                get
                {
                    return m_LicenseKey;
                }
            }
        } 
    }
}
