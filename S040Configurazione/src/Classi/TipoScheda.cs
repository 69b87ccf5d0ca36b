/*
 * Board types; the message builders allow S443 eight formulas and every other type eighty.
 */
namespace S040Configurazione.Classi
{
    public enum TipoScheda
    {
        NA,
        S441,
        S442,
        S443,
        S444,
        S448,
        S500,
        S453
    }
}
