/*
 * Panel types numbered 1 to 3; the default value 0 has no name.
 */
namespace S040Configurazione.Classi
{
    public enum TipoCentrale
    {
        DF88 = 1,
        DF40 = 2,
        S040 = 3
    }
}
