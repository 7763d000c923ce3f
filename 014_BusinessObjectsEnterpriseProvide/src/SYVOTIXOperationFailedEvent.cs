namespace BusinessObjects.Enterprise.Providers{
    /// <summary>
    /// Received a notification that an SYVOTIX operation has failed.
    /// </summary>
    public delegate void SYVOTIXOperationFailedEventHandler(object sender, SYVOTIXOperationFailedEventArgs e);
}
