using System.Collections.Generic;
using System.IO;

namespace BelreMex.FormsPuzzle
{
    /// <summary>
    /// Cuts a picture into parts × parts jigsaw pieces.
    /// </summary>
    public interface IImageService
    {
        List<ImagePart> DivideImage(Stream file, int parts, int downsamplingSize);
    }
}
