using System.IO;

namespace BelreMex.Services
{
    /// <summary>
    /// 地図タイル画像の加工 (PNGで返す)
    /// </summary>
    public interface ITileMap
    {
        /// <summary>タイルを scale×scale に分けた (col,row) の部分を size px に拡大する</summary>
        byte[] ClipImage(Stream src, int scale, int col, int row, int size);

        /// <summary>タイルを size px にする</summary>
        byte[] Make(Stream src, int size);
    }

    /// <summary>
    /// 最大ズームを超えるタイルの表示 (拡大は BousaiMapPage.GetHazardTile が ITileMap で行う)
    /// </summary>
    public interface IUnLimitedTile
    {
    }
}
