/*
 * Module models; NA is 0 and Sconosciuto is 1.
 */
namespace S040Configurazione.Classi
{
    public enum ModelloModulo
    {
        NA,
        Sconosciuto,
        R010I,
        R010U,
        R010IU
    }
}
