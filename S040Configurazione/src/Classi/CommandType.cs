/*
 * Command kinds; Nessuno comes first, so it is the default value 0.
 */
namespace S040Configurazione.Classi
{
    public enum CommandType
    {
        Nessuno,
        Reset,
        TestRele443,
        DownloadRegistro,
        SyncClock,
        SerialNumer
    }
}
