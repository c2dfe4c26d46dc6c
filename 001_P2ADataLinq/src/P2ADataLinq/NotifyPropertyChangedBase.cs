namespace P2ADataLinq
{
    /// <summary>
    /// Listener callback for property changes; it takes the custom P2A args type rather than the
    /// standard PropertyChangedEventArgs.
    /// </summary>
    public delegate void P2A_PropertyChangedEventHandler(object sender, P2A_PropertyChangedEventArgs e);
}
