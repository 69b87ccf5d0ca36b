/*
 * Reads a remote text file over HTTP with WebClient and returns its whole content as one string.
 * The program archive address is a public static field, so other code can read it without an
 * instance.
 */
using System.Net;
using System.IO;

namespace S040Configurazione.Classi
{
    class ClientWeb
    {
        private string host = "www.vendor.example";

        public static string program_download = "http://www.vendor.example/images/DOCUMENTI/Setup DF48-SWP.zip";
        private string file_download = "http://www.vendor.example/images/DOCUMENTI/DF48-SWP.txt";


        private string ExtractPath
        {
            get { return Path.GetTempPath(); }
        }

        /// <summary>
        /// Opens the stream, reads it to the end and disposes reader, stream and client in reverse
        /// order. No exception is caught here, so a network failure (a WebException) reaches the
        /// caller.
        /// </summary>
        public string GetLastVersion()
        {
            using (WebClient client = new WebClient())
            using (Stream stream = client.OpenRead(file_download))
            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

    }

}
