namespace S040Configurazione.Classi
{
    /// <summary>
    /// There is no NA member, so Corrente, value 0, is the default.
    /// </summary>
    public enum TipoSoglia
    {
        Corrente,
        Percentuale // Valore / Fondo scala
    }
}
