/*
 * Checks the activation serial and code check in Attivazione: the serial must be non-empty, a
 * multiple of five characters long and the same on every call, and IsActivation must refuse empty,
 * wrong, overlong and non-hexadecimal codes for it.
 */
using S040Configurazione.Classi;
using Xunit;

namespace Tests
{
    public class AttivazioneTest
    {
        [Fact]
        public void IlSerialeHaLaFormaCheIlDialogoRaggruppaPerCinque()
        {
            string seriale = Attivazione.GetSerialActivation();
            Assert.True(seriale.Length > 0 && seriale.Length % 5 == 0);
            // A second call must give the same serial, so a code entered later is checked against
            // the serial that was shown.
            Assert.Equal(seriale, Attivazione.GetSerialActivation());
        }

        [Fact]
        public void IlControlloRifiutaUnCodiceVuotoOSbagliato()
        {
            string seriale = Attivazione.GetSerialActivation();
            Assert.False(Attivazione.IsActivation(seriale, ""));
            Assert.False(Attivazione.IsActivation(seriale, "ABCDE12345"));
            Assert.False(Attivazione.IsActivation(seriale, new string('7', 256)));
            Assert.False(Attivazione.IsActivation(seriale, "nonesadecimale"));
        }
    }
}
