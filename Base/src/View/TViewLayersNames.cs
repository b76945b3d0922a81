namespace Base.View
{
    /// <summary>
    /// The base layers made by TView.CreateBaseLayers, in drawing order.
    /// </summary>
    public static class TViewLayersNames
    {
        public const string Background = "Background";
        public const string Game = "Game";
        public const string GameTop = "GameTop";
    }
}
