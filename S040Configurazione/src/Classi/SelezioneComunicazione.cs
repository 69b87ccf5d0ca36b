/*
 * Communication scopes numbered 1 to 3; the default value 0 has no name.
 */
namespace S040Configurazione.Classi
{
    public enum SelezioneComunicazione
    {
        Tutto = 1,
        SoloCentrale = 2,
        SoloScheda = 3
    }
}
