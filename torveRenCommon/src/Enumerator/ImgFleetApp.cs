namespace _torveRen.Common.Enumerator
{
    /// <summary>
    /// Circle colors: green is 0 and the default, yellow is 1 and red is 2.
    /// </summary>
    public enum ImgFleetApp
    {
        circleGreen = 0,
        circleYellow = 1,
        circleRed = 2
    }
}
