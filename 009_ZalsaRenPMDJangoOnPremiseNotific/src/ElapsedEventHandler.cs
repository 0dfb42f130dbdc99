namespace ZalsaRen.PM.DJango.OnPremiseNotificationService
{
    /// <summary>
    /// Represents the method that will handle the Elapsed event of a Timer.
    /// </summary>
    /// <param name="sender">The source of the event. </param>
    /// <param name="e">An ElapsedEventArgs that contains the event data.</param>
    /// <filterpriority>2</filterpriority>
    public delegate void ElapsedEventHandler(object sender, ElapsedEventArgs e);
}
