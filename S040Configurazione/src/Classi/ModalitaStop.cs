/*
 * Stop modes; NA is the default value 0.
 */
namespace S040Configurazione.Classi
{
    public enum ModalitaStop
    {
        NA,
        Sospesa,
        Permanente,
        Reset
    }
}
