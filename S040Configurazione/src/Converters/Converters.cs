// ucZone.xaml dichiara xmlns:cnvT su questo namespace (senza usarlo): il ucZone.g.cs generato
// lo importa con using, quindi il namespace deve esistere.
namespace S040Configurazione.Converters
{
}
