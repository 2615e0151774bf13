namespace BelreMex.Pages.Foreigners
{
    /// <summary>
    /// A link row for foreign residents: the same row as the link list's.
    /// </summary>
    public class ForeignersCell : Link.LinkCell
    {
    }
}
