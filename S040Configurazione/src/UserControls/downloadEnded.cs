/*
 * Event signature taking the ucComunicazioneCentrale sender and EventArgs.
 */
using System;

namespace S040Configurazione.UserControls
{
    public delegate void downloadEnded(ucComunicazioneCentrale sender, EventArgs e);
}
