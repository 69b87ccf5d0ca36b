/*
 * Line kinds, with NA as the default value 0.
 */
namespace S040Configurazione.Classi
{
    public enum TipoLinea
    {
        NA,
        SingoloConsenso,
        DoppioConsenso,
        Tecnologica,
        NonUtilizzata
    }
}
