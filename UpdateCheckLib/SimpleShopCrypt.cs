/*
 * Hashes a serial and checks it against a list of stored hashes, each of which may carry an expiry
 * date after "##". GetCode adds 30 to each ASCII byte of the input, hashes the result with SHA-1
 * and returns it as uppercase hex without dashes. CheckArrayToSerial compares that hash with each
 * entry. CheckArrayToSerialCommon compares the plain serial without hashing.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace UpdateCheckLib
{
    public static class SimpleShopCrypt
    {
        static int hashKey = 30;

        public static string GetCode(string InputString)
        {
            byte[] bt = System.Text.Encoding.ASCII.GetBytes(InputString);
            for (int i = 0; i < bt.Length; i++)
            {
                // With ASCII input the byte is at most 127, so adding 30 never wraps. For example,
                // 'A' (65) becomes 95.
                bt[i] = (byte)((bt[i] + hashKey) % 256);
            }


            SHA1CryptoServiceProvider sh1 = new SHA1CryptoServiceProvider();
            sh1.Initialize();
            string encryptKey = BitConverter.ToString(sh1.ComputeHash(bt));
            encryptKey = encryptKey.Replace("-", "");
            return encryptKey;
        }
        public static bool CheckArrayToSerial(string serial, string[] serials)
        {
            string hashedSerial;
            string encodedSerial = GetCode(serial);
            DateTime AddTime;
            foreach (string srfirst in serials)
            {
                string sr = srfirst.Replace("\n", "");
                sr = sr.Replace("\r", "");
                // Entries without "##" get a date two days ahead, so they always pass the expiry
                // test.
                AddTime = DateTime.Now.AddDays(2);

                if (sr.Contains("##"))
                {
                    hashedSerial = sr.Substring(sr.IndexOf("##") + 2);
                    // This throws if the text after "##" is not exactly ddMMyyyy, and the
                    // exception ends the whole check.
                    AddTime = DateTime.ParseExact(hashedSerial,"ddMMyyyy", new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.Name));
                    hashedSerial = sr.Substring(0, sr.IndexOf("##"));
                }
                else
                    hashedSerial = sr;

                if (encodedSerial.Trim().Equals(hashedSerial.Trim()))
                {
                    // The parsed date has a midnight time, so an entry is still accepted on its
                    // expiry day.
                    if (AddTime >= DateTime.Now.Date)
                        return true;
                }

            }
            return false;
        }
     


        public static bool CheckArrayToSerialCommon(string serial, string[] serials)
        {
            foreach (string sr in serials)
            {
                if (serial.Trim().Equals(sr.Trim()))
                    return true;
            }
            return false;
        }
    }

    }
