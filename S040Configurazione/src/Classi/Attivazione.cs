using System;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace S040Configurazione.Classi
{
    /// <summary>
    /// Attivazione del programma: il codice di attivazione è la firma RSA del seriale della
    /// macchina, fatta da chi rilascia i codici. Qui c'è solo la chiave pubblica, che verifica.
    /// </summary>
    public static class Attivazione
    {
        private const string ChiavePubblica = "<RSAKeyValue><Modulus>u8h8ItORV4DF6lRzdHetxqJlAQbdC/lARaeU8PQE3eaLZzsGXsZ0OZph1vnA85p+AUXVRhOHrxqoM3k/rfW5m8kcJyCzOpWfaDiVlCd/mcKU38P0ydgJqKQ/Zwd8jftNptjIlIkupkBRYdkH6UDMmOP2YjPjyb/F9189l+f5p1E=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        /// <summary>
        /// Seriale della macchina: 20 caratteri, mostrati da wndAttivazione a gruppi di cinque.
        /// </summary>
        public static string GetSerialActivation()
        {
            using (SHA1 sha = SHA1.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "|" + Environment.ProcessorCount));
                return BitConverter.ToString(hash).Replace("-", "").Substring(0, 20);
            }
        }

        /// <summary>
        /// Legge il valore scritto da wndAttivazione; "" se manca.
        /// </summary>
        public static string GetRegisterKey(string nome)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\DF88-SWP"))
            {
                object valore = key == null ? null : key.GetValue(nome);
                return valore == null ? "" : valore.ToString();
            }
        }

        /// <summary>
        /// Vero solo se il codice (esadecimale) è la firma del seriale.
        /// </summary>
        public static bool IsActivation(string seriale, string codice)
        {
            if (string.IsNullOrEmpty(seriale) || string.IsNullOrEmpty(codice) || codice.Length % 2 != 0)
                return false;
            try
            {
                byte[] firma = new byte[codice.Length / 2];
                for (int i = 0; i < firma.Length; i++)
                    firma[i] = Convert.ToByte(codice.Substring(i * 2, 2), 16);
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
                {
                    rsa.FromXmlString(ChiavePubblica);
                    return rsa.VerifyData(Encoding.UTF8.GetBytes(seriale), new SHA256CryptoServiceProvider(), firma);
                }
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
