using SQLite;

namespace BelreMex.Items
{
    /// <summary>
    /// PDFのハザードマップ (pdfmap.db3)
    /// </summary>
    public class PdfMapItems
    {
        [PrimaryKey]
        public int Id { get; set; }
    }
}
