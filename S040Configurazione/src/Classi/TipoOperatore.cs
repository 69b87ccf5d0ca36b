/*
 * Logical operators AND and OR, with NA as the default value 0.
 */
namespace S040Configurazione.Classi
{
    public enum TipoOperatore
    {
        NA,
        AND,
        OR
    }
}
