namespace BelreMex.Pages.Home
{
    /// <summary>
    /// What a home button opens: a page of the app, a web page, or another app.
    /// </summary>
    public enum HomeTriggerType
    {
        PageLink,
        UrlLinl,
        AppLink
    }
}
