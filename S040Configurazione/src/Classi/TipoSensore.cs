/*
 * Sensor kinds, with NA as the default value 0.
 */
namespace S040Configurazione.Classi
{
    public enum TipoSensore
    {
        NA,
        Automatico,
        FiammaUV,
        FiammaIR,
        CavoTermosensibile,
        BaseIndirizzata
    }
}
