/*
 * Module kinds, with NA as the default value 0.
 */
namespace S040Configurazione.Classi
{
    public enum TipoModulo
    {
        NA,
        Ingresso,
        IngressoTecnologico,
        IngressoSingoloConsenso,
        Uscita,
        IngressoUscita,
        IngressoUscitaSingoloConsenso
    }
}
