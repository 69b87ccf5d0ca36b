/*
 * Transfer direction: Upload is 0 and therefore the default, and Download is 1.
 */
namespace S040Configurazione.Classi
{
    public enum SensoComunicazione
    {
        Upload = 0,
        Download = 1
    }
}
