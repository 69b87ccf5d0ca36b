/*
 * Sensor models numbered 0 to 3, then BaseIndirizzata at 5, leaving 4 unnamed.
 */
namespace S040Configurazione.Classi
{
    public enum ModelloSensore
    {
        NA,
        Sconosciuto,
        R102,
        R104,
        BaseIndirizzata = 5
    }
}
