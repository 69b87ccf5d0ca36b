/*
 * Alarm kinds, with NA as the default value 0.
 */
namespace S040Configurazione.Classi
{
    public enum TipoAllarme
    {
        NA,
        Allarme,
        Preallarme,
        AllarmeTecnologico,
        Guasto
    }
}
