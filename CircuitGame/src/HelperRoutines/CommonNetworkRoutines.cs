/*
 * Network helpers that look up the machine's public IPv4 address from an external check page, find
 * its first local IPv4 address, and open a URL with the system shell. Each Try method sets its out
 * value to an empty or null default and returns false if it fails, rather than throwing.
 */
using System;
using System.IO;

namespace CircuitGame.HelperRoutines
{
    public static class CommonNetworkRoutines
    {
        /// <summary>
        /// Parses the response text: it splits on '&gt;' and looks for a segment that starts with
        /// "Current IP Address:". A segment such as "Current IP Address: X&lt;/body" leaves "
        /// X&lt;/body" after the prefix, which splits on '&lt;' into " X" and "/body" and yields
        /// "X". Any other piece count is skipped, and false is returned if nothing matches or if
        /// any exception occurs.
        /// </summary>
        public static bool TryGetExternalIP(out string externalIP)
        {
            externalIP = string.Empty;

            try
            {
                System.Net.WebRequest request = System.Net.WebRequest.Create("http://checkip.dyndns.org");
                System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)request.GetResponse();
                Stream stream = response.GetResponseStream();
                StreamReader sReader = new StreamReader(stream);

                string temp = sReader.ReadToEnd();
                string[] addressData = temp.Split(new char[] { '>' });
                foreach (string str in addressData)
                {
                    if (str.StartsWith("Current IP Address:"))
                    {
                        string tempIP = str.Substring("Current IP Address:".Length);
                        string[] IPInfo = tempIP.Split(new char[] { '<' });

                        if (IPInfo.Length == 2)
                        {
                            externalIP = IPInfo[0].Trim();
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }

            
        }

        /// <summary>
        /// Takes the first InterNetwork (IPv4) address for the host name. It returns false with
        /// null when only IPv6 or no addresses exist, or when the lookup throws.
        /// </summary>
        public static bool TryGetLocalIP(out System.Net.IPAddress hostAddress)
        {            
            hostAddress = null;
            try
            {
                System.Net.IPAddress[] hostIPAddressList = System.Net.Dns.GetHostAddresses(System.Net.Dns.GetHostName());
                foreach (System.Net.IPAddress ipAddress in hostIPAddressList)
                {
                    if (ipAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        hostAddress = ipAddress;
                        return true;
                    }
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }

            
        }

        public static void OpenWebsite(string url)
        {
            // UseShellExecute makes the OS open the URL with its default handler; exceptions are
            // not caught here.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url) { UseShellExecute = true });
        }
    }
}
