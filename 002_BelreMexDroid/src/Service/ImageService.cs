/*
 * Cuts an image into a square grid of jigsaw pieces and is registered with the Xamarin.Forms
 * DependencyService as IImageService. DivideImage scales the picture to a square, pads it with a
 * transparent margin and chooses a table of mask assets and neighbour ids for the grid size. For
 * each cell it then crops a tile larger than the cell and passes it to MaskPiece, which cuts out
 * the piece shape. Each piece comes back as a PNG in a MemoryStream with its grid position, size
 * and neighbours. The partsList field carries the table from DivideImage into MaskPiece, so
 * MaskPiece only works after DivideImage has set it.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Android.Graphics.Drawables;
using Android.Graphics;
using BelreMex.FormsPuzzle;
using Xamarin.Forms;
using BelreMex.Droid.Service;
using BelreMex;
using Android.Content.Res;

[assembly: Dependency(typeof(ImageService))]
namespace BelreMex.Droid.Service
{
    public class ImageService : IImageService
    {
        /// <summary>
        /// Holds the table set by the latest DivideImage call, indexed by zero-based piece index;
        /// entry n describes the piece whose id is n + 1.
        /// </summary>
        private List<PuzzleElement> partsList;
        /// <summary>
        /// Loads this piece's mask asset, scales it to width by width and draws it over the tile
        /// with Multiply, which multiplies alpha as well as colour. Where a mask pixel has alpha 0
        /// the result is transparent, and where it is opaque white the tile pixel is kept.
        /// </summary>
        Bitmap MaskPiece(Bitmap original, int pieceIndex, int width)
        {
            using var stream = Android.App.Application.Context.Assets.Open(partsList[pieceIndex].MaskPath);
            Bitmap maskBmp = BitmapFactory.DecodeStream(stream);
            maskBmp = Bitmap.CreateScaledBitmap(maskBmp, width, width, true);
            Bitmap bmOverlay = Bitmap.CreateBitmap(width, width, Bitmap.Config.Argb8888);
            Canvas canvas = new Canvas(bmOverlay);
            Paint paint = new Paint();
            paint.SetXfermode(new PorterDuffXfermode(PorterDuff.Mode.Multiply));
            canvas.DrawBitmap(original, 0, 0, null);
            canvas.DrawBitmap(maskBmp, 0, 0, paint);
            paint.SetXfermode(null);

            return bmOverlay;
        }
        /// <summary>
        /// parts is the number of pieces per side, and downsamplingSize is the side in pixels of
        /// the square the image is scaled to; only parts 2, 4 and 8 select a table and margin
        /// below.
        /// </summary>
        public List<ImagePart> DivideImage(Stream file, int parts, int downsamplingSize)
        {
            Bitmap bmp = BitmapFactory.DecodeStream(file);
            // The image is stretched to a square regardless of aspect ratio, so width_part always
            // equals height_part and both loops below step by width_part.
            bmp = Bitmap.CreateScaledBitmap(bmp, downsamplingSize, downsamplingSize, false);
            int base_width = bmp.Width;
            int base_height = bmp.Height;
            int x = 0;
            int y = 0;
            int xIteration = 0;
            int yIteration = 0;
            int width_part = base_width / parts;
            int height_part = base_height / parts;
            int totalPieces = parts * parts;
            var random = new Random();
            List<ImagePart> images = new List<ImagePart>();
            // Only whole pieces are cut: a remainder of the size (300 / 8 leaves 4) is left off, so
            // there are exactly parts columns and rows.
            int actual_width = width_part * parts;
            int actual_height = height_part * parts;
            // Holds the table for a 2 by 2 grid. Each PuzzleRect side holds the 1-based id of the
            // neighbouring piece, or 0 at the picture's edge; for example, piece 1 has 2 to its
            // right and 3 below.
            List<PuzzleElement> partsb4 = new List<PuzzleElement>()
            {
                new PuzzleElement(){MaskPath ="puzz4-1.png", Parts = new PuzzleRect() { Top = 0, Right = 2, Bottom = 3, Left = 0 }},
                new PuzzleElement(){MaskPath ="puzz4-2.png", Parts = new PuzzleRect() { Top = 0, Right = 0, Bottom = 4, Left = 1 }},
                new PuzzleElement(){MaskPath ="puzz4-3.png", Parts = new PuzzleRect() { Top = 1, Right = 4, Bottom = 0, Left = 0 }},
                new PuzzleElement(){MaskPath ="puzz4-4.png", Parts = new PuzzleRect() { Top = 2, Right = 0, Bottom = 0, Left = 3 }},
            };
            List<PuzzleElement> partsb8 = new List<PuzzleElement>()
            {
                //1번째 줄
                new PuzzleElement(){MaskPath ="puzz8-1.png", Parts = new PuzzleRect() { Top = 0, Right = 2, Bottom = 5, Left = 0 }},
                new PuzzleElement(){MaskPath ="puzz8-2.png", Parts = new PuzzleRect() { Top = 0, Right = 3, Bottom = 6, Left = 1 }},
                new PuzzleElement(){MaskPath ="puzz8-3.png", Parts = new PuzzleRect() { Top = 0, Right = 4, Bottom = 7, Left = 2 }},
                new PuzzleElement(){MaskPath ="puzz8-4.png", Parts = new PuzzleRect() { Top = 0, Right = 0, Bottom = 8, Left = 3 }},
                //2번째 줄
                new PuzzleElement(){MaskPath ="puzz8-5.png", Parts = new PuzzleRect() { Top = 1, Right = 6, Bottom = 9, Left = 0 }},
                new PuzzleElement(){MaskPath ="puzz8-6.png", Parts = new PuzzleRect() { Top = 2, Right = 7, Bottom = 10, Left = 5 }},
                new PuzzleElement(){MaskPath ="puzz8-7.png", Parts = new PuzzleRect() { Top = 3, Right = 8, Bottom = 11, Left = 6 }},
                new PuzzleElement(){MaskPath ="puzz8-8.png", Parts = new PuzzleRect() { Top = 4, Right = 0, Bottom = 12, Left = 7 }},
                //3번째 줄
                new PuzzleElement(){MaskPath ="puzz8-9.png", Parts = new PuzzleRect() { Top = 5, Right = 10, Bottom = 13, Left = 0 }},
                new PuzzleElement(){MaskPath ="puzz8-10.png", Parts = new PuzzleRect() { Top = 6, Right = 11, Bottom = 14, Left = 9 }},
                new PuzzleElement(){MaskPath ="puzz8-11.png", Parts = new PuzzleRect() { Top = 7, Right = 12, Bottom = 15, Left = 10 }},
                new PuzzleElement(){MaskPath ="puzz8-12.png", Parts = new PuzzleRect() { Top = 8, Right = 0, Bottom = 16, Left = 11 }},
                //4번째 줄
                new PuzzleElement(){MaskPath ="puzz8-13.png", Parts = new PuzzleRect() { Top = 9, Right = 14, Bottom = 0, Left = 0 }},
                new PuzzleElement(){MaskPath ="puzz8-14.png", Parts = new PuzzleRect() { Top = 10, Right = 15, Bottom = 0, Left = 13 }},
                new PuzzleElement(){MaskPath ="puzz8-15.png", Parts = new PuzzleRect() { Top = 11, Right = 16, Bottom = 0, Left = 14 }},
                new PuzzleElement(){MaskPath ="puzz8-16.png", Parts = new PuzzleRect() { Top = 12, Right = 0, Bottom = 0, Left = 15 }},
            };
            // rr and cr track row and column while the 64-entry table for an 8 by 8 grid is
            // generated, wrapping at a fixed 8 columns. The list is used only when parts is 8.
            int rr = 0, cr = 0;
            var elements = new List<PuzzleElement>();
            for (int i = 0; i < totalPieces; i++)
            {
                if (cr == 8)
                {
                    rr++;
                    cr = 0;
                }
                int imgIndex = 0;
                // The first row uses masks 1 and 2 for its first two columns, 4 for the last and 3
                // in between.
                if (rr == 0)
                {
                    switch (cr)
                    {
                        case 0:
                            imgIndex = 1;
                            break;
                        case 1:
                            imgIndex = 2;
                            break;
                        case 7:
                            imgIndex = 4;
                            break;
                        default:
                            imgIndex = 3;
                            break;
                    }

                }
                // Odd rows use 5 at column 0, 7 at column 6, 8 at column 7 and 6 elsewhere. Even
                // rows use 9, 10 at column 1 (17 in rows 2 and 4), 12 at column 7 and 11
                // elsewhere; for example, rr 2, cr 1 takes 10 and then becomes 17.
                if (rr > 0 && rr < 7)
                {
                    switch (cr)
                    {
                        case 0:
                            imgIndex = rr % 2 != 0 ? 5 : 9;
                            break;
                        case 1:
                            imgIndex = rr % 2 != 0 ? 6 : 10;
                            break;
                        case 7:
                            imgIndex = rr % 2 != 0 ? 8 : 12;
                            break;
                        default:
                            imgIndex = rr % 2 != 0 ? 6 : 11;
                            break;
                    }
                    if (rr % 2 != 0 && cr == 6)
                    {
                        imgIndex = 7;
                    }
                    if (rr == 2 || rr == 4)
                    {
                        if (cr == 1)
                        {
                            imgIndex = 17;
                        }
                    }
                }
                // The last row uses 13 and 14 for its first two columns, 16 for the last and 15 in
                // between.
                if (rr == 7)
                {
                    switch (cr)
                    {
                        case 0:
                            imgIndex = 13;
                            break;
                        case 1:
                            imgIndex = 14;
                            break;
                        case 7:
                            imgIndex = 16;
                            break;
                        default:
                            imgIndex = 15;
                            break;
                    }
                }
                // insideIndex is the 1-based id, matching ImagePart.id; neighbours are id ± parts
                // vertically and id ± 1 horizontally, or 0 at the border. For example, i 9 is row
                // 1, column 1, id 10, with Top 2, Right 11, Bottom 18 and Left 9.
                int insideIndex = i + 1;

                elements.Add(new PuzzleElement()
                {
                    MaskPath = $"puzz8-{imgIndex}.png",
                    Parts = new PuzzleRect()
                    {
                        Top = rr > 0 ? insideIndex - parts : 0,
                        Right = cr < 7 ? insideIndex + 1 : 0,
                        Bottom = rr < 7 ? insideIndex + parts : 0,
                        Left = cr > 0 ? insideIndex - 1 : 0
                    }
                });
                cr++;
            }
            // increase is how many extra pixels each tile gets beyond its cell so the mask can
            // reach past the cell: 70, 35 and 20 for 2, 4 and 8 pieces per side.
            int increase = 0;
            switch (parts)
            {
                case 2:
                    increase = 70;
                    partsList = partsb4;
                    break;
                case 4:
                    increase = 35;
                    partsList = partsb8;
                    break;
                case 8:
                    increase = 20;
                    partsList = elements;
                    break;
            }
            int increase_x2 = increase * 2;
            // The transparent border of increase pixels keeps crops of edge cells, which start
            // before the cell, inside the bitmap; for example, 300 pixels with parts 4 give a 370
            // by 370 bitmap with the image at (35, 35).
            Bitmap newBitmap = Bitmap.CreateBitmap(bmp.Width + increase_x2, bmp.Height + increase_x2, Bitmap.Config.Argb8888);
            Canvas canvas = new Canvas(newBitmap);
            canvas.DrawBitmap(bmp, increase, increase, null);
            int iw = width_part + increase;
            int increaseHalf = increase / 2;
            int pieceIndex = 0;
            while (y < actual_height)
            {
                while (x < actual_width)
                {
                    var part = partsList[pieceIndex];
                    // The tile starts increaseHalf before the cell in padded coordinates and is iw
                    // wide, so it extends about increase / 2 past each side. For example, with
                    // parts 4 on 300 pixels, the first cell lies at 35 to 110 and the tile spans
                    // 17 to 127.
                    Bitmap b = Bitmap.CreateBitmap(newBitmap, x + increaseHalf, y + increaseHalf, iw, iw);
                    b = MaskPiece(b, pieceIndex, width_part + increase);

                    // Width and height are both the tile side; id is 1-based like the neighbour
                    // ids, and the placement and attachment fields start at zero and false.
                    ImagePart image = new ImagePart
                    {
                        id = pieceIndex + 1,
                        stream = new MemoryStream(),
                        col = xIteration,
                        row = yIteration,
                        randomPosition = random.Next(),
                        width = width_part + increase,
                        height = width_part + increase,
                        bottomPart = part.Parts.Bottom,
                        topPart = part.Parts.Top,
                        leftPart = part.Parts.Left,
                        rightPart = part.Parts.Right,
                        rect = new Rectangle(),
                        posX = 0,
                        posY = 0,
                        leftAttached = false,
                        rightAttached = false,
                        topAttached = false,
                        bottomAttached = false,
                        separation = new PuzzleRect() { Top = 0, Bottom = 0, Left = 0, Right = 0 },
                        collisionChecked = false,
                        isFixed = false,
                    };
                    // PNG is lossless, so the quality value 50 has no effect; the stream's
                    // position is left at its end, so a reader must seek to 0 first.
                    b.Compress(Bitmap.CompressFormat.Png, 50, image.stream);
                    images.Add(image);
                    pieceIndex++;
                    x += width_part;
                    xIteration++;
                }
                xIteration = 0;
                yIteration++;
                x = 0;
                y += width_part;
            }
            return images;
        }
    }
}
