using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BelreMex.FormsPuzzle
{
    /// <summary>
    /// PuzzleService provides all the necessary methods for our game and creates the puzzle.
    /// </summary>
    public class PuzzleService
    {
        /// <summary>
        /// Number of puzzle parts
        /// </summary>
        private readonly int parts;

        /// <summary>
        /// The actual position for attached image
        /// </summary>
        private ImagePart actualImagePart;

        /// <summary>
        /// The view of the part that is being moved
        /// </summary>
        private View actualImage;
        /// <summary>
        /// The layout who contains the movable puzzle parts
        /// </summary>
        private StackLayout partsLayout;

        /// <summary>
        /// The layout that contains all the puzzle parts children
        /// </summary>
        private AbsoluteLayout puzzleSandbox;

        /// <summary>
        /// The background to puzzle
        /// </summary>
        private BoxView puzzleBackground;

        /// <summary>
        /// The image empty as the background of the puzzle
        /// </summary>
        private Image puzzleBackgroundImage;

        /// <summary>
        /// The actual position on X
        /// </summary>
        private double actualX;
        /// <summary>
        /// The actual position on Y
        /// </summary>
        private double actualY;
        /// <summary>
        /// The initial position while start touching the part on X
        /// </summary>
        private double initialX;
        /// <summary>
        /// The initial position while start touching the part on Y
        /// </summary>
        private double initialY;
        /// <summary>
        /// The initial X + WidthRequest
        /// </summary>
        private double initialBoundX;
        /// <summary>
        /// The margin to join closer when two parts are together
        /// </summary>
        private readonly Dictionary<int, int> joinMargin = new Dictionary<int, int> { { 2, 45 }, { 4, 25 }, { 8, 12 } };

        /// <summary>
        /// The tolerance to fix part to background
        /// </summary>
        private readonly int rangeH = 20;
        /// <summary>
        /// The negative tolerance to fix part to background
        /// </summary>
        private readonly int negRange = -5;
        /// <summary>
        /// To position correctly the part to background even if it's moved
        /// </summary>
        private readonly int transparentOffset;
        /// <summary>
        /// To restrict the scroll
        /// </summary>
        private readonly int swipeRange = 50;

        /// <summary>
        /// List of all image's parts
        /// </summary>
        private List<ImagePart> imageParts;
        /// <summary>
        /// List of all order parts
        /// </summary>
        private List<ImagePart> puzzleParts;
        /// <summary>
        /// Keep the track of parts touched while move
        /// </summary>
        private List<ImagePart> touchedParts;

        /// <summary>
        /// The timer of the puzzle
        /// </summary>
        private TimerService timerService;

        /// <summary>
        /// Timer when think about collision
        /// </summary>
        private Stopwatch stopWatch = null;

        /// <summary>
        /// To check the time when moving a part
        /// </summary>
        private readonly long MS_PER_FRAME = 16;

        /// <summary>
        /// To set up the background and puzzleparts sizes
        /// </summary>
        private readonly int downsamplingSize = 280;

        /// <summary>
        /// For distance between purzzle parts
        /// </summary>
        private readonly Dictionary<int, int> separation;

        /// <summary>
        /// The scroll height while puzzle parts are moving
        /// </summary>
        private double scrollHeight;

        /// <summary>
        /// The boolean to restrict or allow the scroll while moving a part
        /// </summary>
        private bool canScroll;

        /// <summary>
        /// The length size of puzzle parts
        /// </summary>
        private double partSize;

        /// <summary>
        /// The boolean to detect if the puzzle part is going over the game height
        /// </summary>
        private bool overScreen;

        /// <summary>
        /// Keep the track of how many parts are moved
        /// </summary>
        private int movedParts;

        /// <summary>
        /// The jump when scroll parts
        /// </summary>
        private readonly int swipeOffset = 200;

        /// <summary>
        /// Boolean to check if the puzzle has finished
        /// </summary>
        public bool IsCompleted { get; private set; }

        /// <summary>
        /// Create the puzzle with num_parts number
        /// </summary>
        /// <param name="partsLayout">The scroll to parts</param>
        /// <param name="puzzleSandbox">The layout where the puzzle parts are added as a children</param>
        /// <param name="puzzleBackground">The background of the puzzle where the user are going to make the puzzle</param>
        /// <param name="puzzleBackgroundImage">The image background that it appears as a shadown</param>
        /// <param name="mainLayout">The main layout of the game</param>
        /// <param name="parts">The number of parts</param>
        public PuzzleService(StackLayout partsLayout, AbsoluteLayout puzzleSandbox, BoxView puzzleBackground, Image puzzleBackgroundImage, StackLayout mainLayout, int parts = 4)
        {
            this.parts = parts;
            stopWatch = new Stopwatch();
            this.puzzleBackground = puzzleBackground;
            this.puzzleBackgroundImage = puzzleBackgroundImage;
            touchedParts = new List<ImagePart>();

            // On iOS with 4 parts the board is one unit smaller (279 instead of 280). The
            // background box and the shadow image must get the same size so the pieces line up
            // over both.
            double currentDownsamplingSize = downsamplingSize - ((this.parts == 4 && Device.RuntimePlatform == Device.iOS) ? 1 : 0);
            this.puzzleBackground.HeightRequest = currentDownsamplingSize;
            this.puzzleBackground.WidthRequest = currentDownsamplingSize;
            // Centres the board horizontally. With a page 400 wide and a size of 280, TranslationX
            // is 200 - 140 = 60.
            this.puzzleBackground.TranslationX = Application.Current.MainPage.Width / 2 - currentDownsamplingSize / 2;

            this.puzzleBackgroundImage.HeightRequest = currentDownsamplingSize;
            this.puzzleBackgroundImage.WidthRequest = currentDownsamplingSize;
            this.puzzleBackgroundImage.TranslationX = Application.Current.MainPage.Width / 2 - currentDownsamplingSize / 2;


            this.partsLayout = partsLayout;
            this.puzzleSandbox = puzzleSandbox;

            // Startup values in order to avoid NullException on everytime user starts touching part
            actualImage = null;

            puzzleParts = new List<ImagePart>();
            
            //Timer puzzle
            timerService = new TimerService();
            canScroll = true;

            // Gives the spacing between the origins of neighbouring pieces. It is the board size
            // divided by the grid count: 2 gives 140, 4 gives 70, 8 gives 35.
            separation = new Dictionary<int, int> { { 2, downsamplingSize / 2 }, { 4, downsamplingSize / 4 }, { 8, downsamplingSize / 8 } };
            // Covers the transparent margin around each piece image. FixPartToBackground and
            // FixPart both multiply it by (col - 1) and (row - 1), so the two formulas must use
            // the same value.
            transparentOffset = this.parts == 8 ? 20 : 35;
        }
        
        /// <summary>
        /// Generates the puzzle asynchronously
        /// </summary>
        /// <param name="url">The image url</param>
        public async void GeneratePuzzle(string url)
        {
            movedParts = 0;
            Stream image;
            try
            {
                image = await FFImageLoading.ImageService.Instance.LoadUrl(url).AsPNGStreamAsync();
            }
            catch (Exception)
            {
                // The picture could not be downloaded (no network, an unreachable address), so no
                // puzzle is made.
                return;
            }
            // The background gets its own copy because the original stream is handed to
            // DivideImage on another thread. A shared position would corrupt one of the reads.
            Stream imageCopy = DeepCopy(image);
            puzzleBackgroundImage.Source = ImageSource.FromStream(() => imageCopy);
            IImageService imageService = DependencyService.Get<IImageService>();
            // DivideImage runs off the UI thread. Everything after the await touches views again.
            imageParts = await Task.Run(() =>
            {
                return imageService.DivideImage(image, parts, downsamplingSize);
            });

            await puzzleBackgroundImage.FadeTo(0, 1000);
            // Fades in the tray 600 ms later, while the shadow image is still fading out.
            // Returning false makes the timer fire only once.
            Device.StartTimer(TimeSpan.FromMilliseconds(600), () => { partsLayout.FadeTo(1, 1000); return false; });

            MakeMovableParts();
            timerService.StartTimer();
        }

        /// <summary>
        /// This method makes puzzle parts move and generates the parts arround layout
        /// </summary>
        private void MakeMovableParts()
        {
            // Order images based on random coordinates to have a mix result every time the user plays
            var shuffledParts = imageParts.OrderBy(i => i.randomPosition);
            // All pieces are assumed to be square and equal in size, so the first piece stands for
            // every thumbnail.
            partSize = imageParts[0].width;
            // The tray thumbnails are halved when the tray plus one piece would reach past five
            // sixths of the page height. With 8 parts this check is skipped, so their thumbnails
            // keep full size.
            overScreen = parts != 8 && (partsLayout.TranslationY + partsLayout.Height + partSize) >= (Application.Current.MainPage.Height - Application.Current.MainPage.Height / 6);
            if(overScreen)
            {
                if(parts == 2)
                {
                    partsLayout.Padding = new Thickness(0, 30, 0, 30);
                }
                partSize = partSize / 2;
            }

            StackLayout container = new StackLayout { Orientation = StackOrientation.Horizontal };
            foreach (ImagePart p in shuffledParts)
            {

                // Each Image needs its own stream. ImageSource.FromStream may call the factory
                // again, and a stream shared between views would be read from a wrong position.
                Stream stream = DeepCopy(p.stream);
                Image im = new Image
                {
                    Source = ImageSource.FromStream(() => stream),
                    WidthRequest = p.width,
                    HeightRequest = p.height,
                    TranslationX = 0, //For unknown, the image is jump to up left when returns from comparition, so I reset the values
                    TranslationY = 0,
                    IsVisible = false
                };
                p.image = im;
                p.stream.Position = 0;

                // Order matters. The pan recognizer must sit at index 0 and the tap at index 1,
                // because the pan handler reads GestureRecognizers[1] to find the ImagePart.
                PanGestureRecognizer pan = MovablePartPanGesture(p, false);
                TapGestureRecognizer tap = AddCommandParam(p);

                im.GestureRecognizers.Add(pan);
                im.GestureRecognizers.Add(tap);
                puzzleSandbox.Children.Add(im);

                Stream streamCopy = DeepCopy(p.stream);
                Image imSmall = new Image
                {
                    Source = ImageSource.FromStream(() => streamCopy),
                    WidthRequest = partSize,
                    HeightRequest = partSize,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Start,
                    ClassId = p.id.ToString()
                };

                // The value true marks this handler as a tray thumbnail. On drag it hides itself
                // and moves the hidden board copy instead.
                PanGestureRecognizer panSmall = MovablePartPanGesture(p, true);
                TapGestureRecognizer tapSmall = AddCommandParam(p);

                imSmall.GestureRecognizers.Add(panSmall);
                imSmall.GestureRecognizers.Add(tapSmall);

                partsLayout.Children.Add(imSmall);
            }

            //We set up the width depending of how many puzzle parts as and multipling by parameter
            partsLayout.WidthRequest = imageParts.Count * (partSize * 5);

            //手動でスクロールできるのを止める
            var swipeLeft = new SwipeGestureRecognizer { Direction = SwipeDirection.Left };
            var swipeRight = new SwipeGestureRecognizer { Direction = SwipeDirection.Right };
            swipeLeft.Swiped += async (sender, e) =>
            {
                // Each swipe shifts the tray by swipeOffset (200) to the left.
                var posX = partsLayout.TranslationX - swipeOffset;
                var posY = partsLayout.TranslationY;
                var wd = partsLayout.Children[0].Width;
                double max = 0;

                // After this loop, max is the X of the last visible thumbnail, in child order.
                foreach (View im in partsLayout.Children)
                {
                    if (im.IsVisible)
                    {
                        max = im.Bounds.X;
                    }
                }

                // Scrolls by a full step only while more than swipeRange (50) of content lies
                // beyond the visible end. Otherwise it snaps so the last visible thumbnail sits at
                // the left edge. Swipes are ignored while a piece is being dragged (canScroll is
                // false).
                if (partsLayout.TranslationX + (max - wd) > swipeRange && canScroll)
                {
                    await partsLayout.TranslateTo(posX, posY, 250);
                }
                else
                {
                    if(canScroll)
                        await partsLayout.TranslateTo(-max, posY, 250);
                }
            };

            swipeRight.Swiped += async (sender, e) =>
            {
                var posX = partsLayout.TranslationX + swipeOffset;
                var posY = partsLayout.TranslationY;

                // A right swipe never moves the tray past TranslationX 0, its starting position.
                if (posX <= 0 && canScroll)
                {
                    await partsLayout.TranslateTo(posX, posY, 250);
                }
                else
                {
                    if(canScroll)
                        await partsLayout.TranslateTo(0, posY, 250);
                }
            };

            partsLayout.GestureRecognizers.Add(swipeLeft);
            partsLayout.GestureRecognizers.Add(swipeRight);
            // scrollHeight is the tray height without padding: one thumbnail (the tray is not laid out
            // with its thumbnails yet, so its Height would be the padding alone). A tray drag sets
            // HeightRequest back to it once the first piece leaves.
            scrollHeight = partSize;
            // The tray sits 15 below the board. The -15 applied to a piece taken from the tray
            // undoes this gap.
            partsLayout.TranslationY = puzzleBackground.TranslationY + downsamplingSize + 15;
        }

        /// <summary>
        /// Fixes the puzzleParts layout when part is going to move
        /// </summary>
        private void FixPartsLayout()
        {
            // Once thumbnails are hidden, the tray may be scrolled past its last visible item.
            // This pulls it back by one thumbnail width plus 20, or to 0.
            double maxBoundX = 0, width = partsLayout.Children[0].Width, trsX, otherside;
            foreach (View im in partsLayout.Children)
            {
                if (im.IsVisible)
                {
                    maxBoundX = im.Bounds.X;
                }
            }

            trsX = partsLayout.TranslationX;
            otherside = trsX + width + 20;

            // Both branches need the last visible thumbnail to lie within swipeRange of the edge.
            // They differ only in whether the corrected offset would pass 0.
            if (partsLayout.TranslationX + (maxBoundX - width) < swipeRange && otherside <= 0)
            {
                partsLayout.TranslateTo(otherside, partsLayout.TranslationY, 250);

            }

            if (partsLayout.TranslationX + (maxBoundX - width) < swipeRange && otherside > 0)
            {
                partsLayout.TranslateTo(0, partsLayout.TranslationY, 250);
            }
        }

        /// <summary>
        /// Add the command parameter to the piece part in order to delete it when is attached to the background
        /// </summary>
        /// <param name="part"></param>
        /// <returns></returns>
        private TapGestureRecognizer AddCommandParam(ImagePart part)
        {
            return new TapGestureRecognizer { CommandParameter = part };
        }

        /// <summary>
        /// This method allows the piece to fix to background
        /// </summary>
        /// <param name="part">The part to attach</param>
        /// <param name="visiblePart">Boolean to know if part is the small piece part</param>
        /// <returns>The element PanGestureRecognizer with properties complete</returns>
        private PanGestureRecognizer MovablePartPanGesture(ImagePart part, bool visiblePart = false)
        {
            PanGestureRecognizer panGesture = new PanGestureRecognizer();
            panGesture.PanUpdated += async (s, e) =>
            {
                // s is the Image that carries this recognizer. It is either a tray thumbnail or
                // the board copy, depending on visiblePart.
                View actualView = (View)s;
                TapGestureRecognizer gest = (TapGestureRecognizer)actualView.GestureRecognizers[1];
                ImagePart param = (ImagePart)gest.CommandParameter;


                // Nothing moves after completion. Board pieces that are already fixed ignore the
                // pan, but a tray thumbnail may still start a drag of its piece.
                if (IsCompleted || (param.isFixed && !visiblePart))
                    return;

                canScroll = false;
                if(visiblePart)
                {
                    param.isFixed = false;
                    // Reads the thumbnail's position before hiding it. The board copy is then
                    // placed under the finger, shifted by half the size difference between the two
                    // images.
                    var ini = GetScreenCoordinates(actualView);
                    var imagepart = imageParts.Find(x => x.id == param.id);
                    actualView.IsVisible = false;
                    actualView = puzzleSandbox.Children[puzzleSandbox.Children.IndexOf(imagepart.image)];
                    // Take the position where the user press
                    var partHandicap = (actualView.Height - partSize)/2;
                    actualView.TranslationY = ini.Item2 + partsLayout.TranslationY - partHandicap - 15;
                    actualView.TranslationX = ini.Item1 + partsLayout.TranslationX - partHandicap;

                    // Delay while positions of part and image are updating
                    Device.StartTimer(TimeSpan.FromMilliseconds(50), () => { actualView.IsVisible = true; return false; });

                    TapGestureRecognizer tap = (TapGestureRecognizer)actualView.GestureRecognizers[1];
                    param = (ImagePart)tap.CommandParameter;
                }

                switch (e.StatusType)
                {
                    case GestureStatus.Started:
                        // Records the dragged piece and view. The Running and Completed handling
                        // relies on these fields.
                        actualImagePart = param;
                        actualImage = actualView;


                        // Initial values for tap
                        initialX = actualView.TranslationX;
                        initialY = actualView.TranslationY;
                        initialBoundX = actualView.Bounds.X;

                        // Raises the whole attached group before the dragged piece itself, so the
                        // dragged piece ends up on top.
                        UpdateRaiseParts(param);

                        // Raise the tapped part
                        puzzleSandbox.RaiseChild(actualView);
                        stopWatch.Start();
                        break;
                    case GestureStatus.Running:
                        // On Android the reported total is added to the current translation. On
                        // other platforms it is added to the start position.
                        double nextX = Device.RuntimePlatform == Device.Android ? e.TotalX + actualImage.TranslationX : initialX + e.TotalX;
                        double nextY = Device.RuntimePlatform == Device.Android ? e.TotalY + actualImage.TranslationY : initialY + e.TotalY;
                        actualView.TranslationX = nextX;
                        actualView.TranslationY = nextY;

                        // Updates attached parts and aim to 60 fps to have smooth gesture
                        if (stopWatch.ElapsedMilliseconds >= MS_PER_FRAME && IsAttached(param))
                        {
                            UpdateParts(param, nextX, nextY);
                            stopWatch.Restart();
                        }

                        actualX = nextX;
                        actualY = nextY;
                        break;
                    case GestureStatus.Completed:
                        bool moved = true;
                        stopWatch.Reset();
                        // A free, unfixed piece dropped inside the tray's vertical band goes back
                        // to the tray. Its board copy is hidden and its thumbnail is shown again.
                        if (actualY >= partsLayout.TranslationY - partsLayout.Padding.Top && actualY <= partsLayout.TranslationY + partsLayout.Height && (!IsAttached(param) && !param.isFixed))
                        {
                            actualView.IsVisible = false;
                            UnFixPart(param);
                            foreach (View im in partsLayout.Children)
                            {
                                TapGestureRecognizer tmpGest = (TapGestureRecognizer)im.GestureRecognizers[1];
                                ImagePart tmpParam = (ImagePart)tmpGest.CommandParameter;
                                if (tmpParam.id == param.id)
                                {
                                    im.IsVisible = true;
                                    moved = false;
                                    // A drag that started from the tray never counted the piece as
                                    // moved, so the counter is decremented only for board-started
                                    // drags.
                                    if (visiblePart)
                                        break;
                                    movedParts--;
                                    break;
                                }
                            }
                            
                            await DelayScroll();
                        }
                        else
                        {
                            if (visiblePart && moved)
                            {
                                partsLayout.HeightRequest = scrollHeight;
                                movedParts++;
                            }
                            // Clamps actualY first, so the stored position and the collision
                            // rectangle use the clamped value.
                            AvoidPieceGoOutScreen(param);

                            //If not attached the actual position only is updated
                            param.posX = actualX;
                            param.posY = actualY;
                            actualView.TranslationX = actualX;
                            actualView.TranslationY = actualY;

                            // Updates Rect for collision after moving
                            var imageCoords = GetScreenCoordinates(actualView);
                            // rect is in screen coordinates: the layout position of the view plus
                            // its translation. All collision and snapping tests compare these
                            // rectangles.
                            param.rect = new Rectangle(imageCoords.Item1 + actualView.TranslationX, imageCoords.Item2 + actualView.TranslationY, actualView.Width, actualView.Height);

                            // Checks if part is fixed to background first time
                            bool fixedBg = FixPartToBackground(param);

                            // Check parts collision
                            CheckPartCollisions(param);

                            //If part is moved to background but not fixed, the attached part keeps its position
                            if (!fixedBg)
                            {
                                UpdateOnAttach(param, actualX, actualY);
                                // Both UpdateOnAttach and UpdateParts use attachUpdated as their
                                // visited mark. The flags must be cleared between the two calls,
                                // or UpdateParts would skip neighbours.
                                foreach (ImagePart puzzPart in imageParts)
                                {
                                    puzzPart.attachUpdated = false;
                                }

                                UpdateParts(param, actualX, actualY);
                            }

                            // collisionChecked is the recursion guard of CheckPartCollisions.
                            // It is cleared here, whether or not the part was fixed, so the next
                            // drop checks everything again.
                            foreach (ImagePart puzzPart in imageParts)
                            {
                                puzzPart.collisionChecked = false;
                            }

                            // If part is fixed to background, others parts will fixed as well if attached
                            if (!fixedBg)
                            {
                                UpdateOnAttach(param, actualX, actualY);
                            }
                            // Snaps every piece that touches a fixed neighbour. This can fix a
                            // whole group at once, so completion is checked only after it.
                            FixPartsToBackground();
                            if (HasFinished())
                            {
                                timerService.StopTimer();
                                IsCompleted = true;
                            }

                            //Keeps a track of touched parts in order to raise it when its going to be moved
                            if (touchedParts.Contains(param))
                            {
                                touchedParts.Remove(param);
                            }

                            if (!IsAttached(param) && !fixedBg)
                            {
                                touchedParts.Add(param);
                            }

                            // This change the way that the parts are drawn
                            if (IsAttached(param) || fixedBg)
                                RaiseParts();


                            if (!fixedBg && !IsAttached(param))
                                puzzleSandbox.RaiseChild(param.image);

                            FixPartsLayout();
                            await DelayScroll();
                        }
                        break;
                }
            };

            return panGesture;
        }

        /// <summary>
        /// Updates the left and right values to null when is required
        /// </summary>
        /// <param name="part"></param>
        private void UnFixPart(ImagePart part)
        {
            // A neighbour id of 0 or less means no neighbour on that side, for example on the
            // board edge.
            ImagePart top = part.topPart > 0 ? imageParts.Find(obj => obj.id == part.topPart) : null;
            ImagePart bottom = part.bottomPart > 0 ? imageParts.Find(obj => obj.id == part.bottomPart) : null;
            ImagePart leftP = part.leftPart > 0 ? imageParts.Find(obj => obj.id == part.leftPart) : null;
            ImagePart rightP = part.rightPart > 0 ? imageParts.Find(obj => obj.id == part.rightPart) : null;
            part.isFixed = false;
            if (top != null)
            {
                top.bottomAttached = false;
                part.topAttached = false;
            }

            if (bottom != null)
            {
                bottom.topAttached = false;
                part.bottomAttached = false;
            }

            if (leftP != null)
            {
                leftP.rightAttached = false;
                part.leftAttached = false;
            }

            if (rightP != null)
            {
                rightP.leftAttached = false;
                part.rightAttached = false;
            }
        }


        /// <summary>
        /// Method that fix parts to background if they were put in wrong place. 
        /// 
        /// This method is keeping the chain parts in the place correct because of the user puts it in wrong position, 
        /// but the correct part was in place before. So the correct part needs to be in place.
        /// </summary>
        private void FixPartsToBackground()
        {
            Rectangle backgroundRect = GetBackgroundRect();
            foreach (ImagePart ps in imageParts)
            {
                FixPartToBackground(ps, false);
                ImagePart top = ps.topPart > 0 ? imageParts.Find(obj => obj.id == ps.topPart) : null;
                ImagePart bottom = ps.bottomPart > 0 ? imageParts.Find(obj => obj.id == ps.bottomPart) : null;
                ImagePart left = ps.leftPart > 0 ? imageParts.Find(obj => obj.id == ps.leftPart) : null;
                ImagePart right = ps.rightPart > 0 ? imageParts.Find(obj => obj.id == ps.rightPart) : null;

                // A piece is re-snapped when it is fixed itself, or when it is attached to a
                // neighbour that is fixed.
                if (((top != null && ps.topAttached && top.isFixed) ||
                    (bottom != null && ps.bottomAttached && bottom.isFixed) ||
                    (left != null && ps.leftAttached && left.isFixed) ||
                    (right != null && ps.rightAttached && right.isFixed)) ||
                    ps.isFixed)
                {
                    // Snaps to the exact cell (col, row), so a group dragged slightly off is
                    // pulled back into the grid.
                    var fixPos = GetFixPartPosition(ps, backgroundRect);
                    FixPart(ps, fixPos.Item1, fixPos.Item2, backgroundRect);

                    if (touchedParts.Contains(ps))
                    {
                        touchedParts.Remove(ps);
                    }
                }
            }
        }


        /// <summary>
        /// This method needs to update the parts that are attached to the part updated 
        /// in the case to have problems with the quickly movements and render.
        /// Example of the problem: A piece is moved in drag and drop quickly and move with the last position.
        /// This moves the attached parts but where the movement was lost, so it needs to help them to
        /// be in the correct place.
        /// </summary>
        private void UpdatePartsToCorrectPlace()
        {
            foreach (ImagePart ps in imageParts)
            {
                ImagePart top = ps.topPart > 0 ? imageParts.Find(obj => obj.id == ps.topPart) : null;
                ImagePart left = ps.leftPart > 0 ? imageParts.Find(obj => obj.id == ps.leftPart) : null;

                // The left neighbour is applied first and the top neighbour second. When both are
                // attached, the top one sets the final position.
                if ((left != null && ps.leftAttached))
                {
                    ps.posX = left.posX + ps.separation.Left;
                    ps.posY = left.posY;
                    ps.image.TranslationX = left.posX + ps.separation.Left;
                    ps.image.TranslationY = left.posY;

                    var imageCoords = GetScreenCoordinates(ps.image);
                    ps.rect = new Rectangle(imageCoords.Item1 + ps.image.TranslationX, imageCoords.Item2 + ps.image.TranslationY, ps.rect.Width, ps.rect.Height);
                }

                if ((top != null && ps.topAttached))
                {
                    ps.posX = top.posX;
                    ps.posY = top.posY + ps.separation.Top;
                    ps.image.TranslationX = top.posX;
                    ps.image.TranslationY = top.posY + ps.separation.Top;


                    var imageCoords = GetScreenCoordinates(ps.image);
                    ps.rect = new Rectangle(imageCoords.Item1 + ps.image.TranslationX, imageCoords.Item2 + ps.image.TranslationY, ps.rect.Width, ps.rect.Height);
                }
            }
            FixPartsToBackground();
        }


        /// <summary>
        /// Method to get background rectangle
        /// </summary>
        /// <returns>The background rectangle</returns>
        private Rectangle GetBackgroundRect()
        {
            var puzzleBackgroundImageCoords = GetScreenCoordinates(puzzleBackground);
            // The board rectangle in the same screen coordinates as the piece rects.
            return new Rectangle(puzzleBackgroundImageCoords.Item1 + puzzleBackground.TranslationX,
                puzzleBackgroundImageCoords.Item2 + puzzleBackground.TranslationY,
                puzzleBackground.Width, puzzleBackground.Height);
        }

        /// <summary>
        /// Method to know the fix position of a part
        /// </summary>
        /// <param name="param">The part affected</param>
        /// <param name="backgroundRect">The background Rectangle</param>
        /// <returns>The element needed</returns>
        private (double, double) GetFixPartPosition(ImagePart param, Rectangle backgroundRect)
        {
            // The cell origin is counted in piece widths. With a board X of 60, width 70 and col
            // 2, this gives 60 + 140 = 200.
            double pmX = backgroundRect.X + param.rect.Width * param.col;
            double pmY = backgroundRect.Y + param.rect.Height * param.row;
            return (pmX, pmY);
        }

        /// <summary>
        /// Method to attach part to background and updates its value so it's not affected by animations (move it by background motion)
        /// </summary>
        /// <param name="param">The part to fix</param>
        /// <param name="corner">boolean to know if is corner</param>
        private bool FixPartToBackground(ImagePart param, bool corner = true)
        {
            Rectangle backgroundRect = GetBackgroundRect();
            var fixPos = GetFixPartPosition(param, backgroundRect);
            double pmX = fixPos.Item1;
            double pmY = fixPos.Item2;
            // width / 2 is a float division, because width is assigned to a float.
            float wth = param.width / 2;
            //We need to know the middle of the part to test distance
            double ppx = param.rect.X + wth + transparentOffset * (param.col - 1); //onde esta situado x + el padding en x
            double ppy = param.rect.Y + wth + transparentOffset * (param.row - 1); //onde esta situado y + el padding en y
            if (param.col == 0 && this.parts == 2)
                ppx -= 35;
            if (param.row == 0 && this.parts == 2)
                ppy -= 35;
            // The piece snaps only when its centre is within 10 of the cell origin on both axes.
            int pdd = 10; //This is our range toleration to fix to background
            // We check on 4 ways top, bottom, left and right to avoid fixing wrongly the piece part
            if ((param.topPart == 0 || param.bottomPart == 0 || param.leftPart == 0 || param.rightPart == 0 || !corner) &&
                (Math.Abs(pmX - ppx) >= 0 && Math.Abs(pmX - ppx) <= pdd && Math.Abs(pmY - ppy) >= 0 && Math.Abs(pmY - ppy) <= pdd))
            {
                FixPart(param, pmX, pmY, backgroundRect);
            }

            return param.isFixed;
        }

        /// <summary>
        /// Fixes the part to background with its correct position
        /// </summary>
        /// <param name="param"></param>
        /// <param name="pmX"></param>
        /// <param name="pmY"></param>
        /// <param name="backgroundRect"></param>
        private void FixPart(ImagePart param, double pmX, double pmY, Rectangle backgroundRect)
        {
            float wth = param.width / 2;
            // The inverse of the centre formula in FixPartToBackground. Changes to one must be
            // mirrored in the other.
            double puzzNX = pmX - wth - transparentOffset * (param.col - 1); //Position x for piece
            double puzzNY = pmY - wth - transparentOffset * (param.row - 1); //Position y for piece
            // Per-count pixel trims: 2.5 for 8 parts, 1 for 4 parts, and 0 for 2 parts. Android
            // with 4 parts adds 0.5 back on Y.
            puzzNX = puzzNX - (parts == 8 ? 2.5 : parts == 4 ? 1 : 0);
            puzzNY = puzzNY - (parts == 8 ? 2.5 : parts == 4 ? 1 : 0);
            if (Device.RuntimePlatform == Device.Android && parts == 4)
                puzzNY += 0.5;
            if (param.col == 0 && this.parts == 2)
                puzzNX += 35;
            if (param.row == 0 && this.parts == 2)
                puzzNY += 35;
            param.image.TranslationX = puzzNX;
            // The Y translation is relative to the board top. Both the view and posY store the
            // same value, so later moves start from the snapped spot.
            param.image.TranslationY = -backgroundRect.Y + puzzNY;

            param.posX = puzzNX;
            param.posY = -backgroundRect.Y + puzzNY;
            param.isFixed = true;
        }

        /// <summary>
        /// Checks if is attached
        /// </summary>
        /// <param name="puzzPart">The image part object</param>
        /// <returns></returns>
        private bool IsAttached(ImagePart puzzPart)
        {
            // A side counts only when the neighbour exists (id > 0) and the attached flag is set.
            if ((puzzPart.bottomPart > 0 && puzzPart.bottomAttached) || (puzzPart.topPart > 0 && puzzPart.topAttached) ||
                (puzzPart.leftPart > 0 && puzzPart.leftAttached) || (puzzPart.rightPart > 0 && puzzPart.rightAttached))
                return true;

            return false;
        }

        /// <summary>
        /// Method to avoid the part go out of the screen
        /// </summary>
        /// <param name="param">The element to move</param>
        private void AvoidPieceGoOutScreen(ImagePart param)
        {
            float mitWidth = param.width / 2;
            // If the top half of the piece would be above the screen, it moves to the board's Y
            // translation.
            double lf = actualY + mitWidth;
            if (lf < 0)
            {
                actualY = puzzleBackground.TranslationY;
            }

            // The piece may not go lower than the bottom of the tray minus its own height.
            // Attached neighbours are dragged along to the clamped Y.
            double padHeader = (partsLayout.TranslationY + partsLayout.Height - param.height);
            if (actualY > padHeader)
            {
                actualY = padHeader;
                UpdateAttachedParts(param, actualX, actualY);
            }
        }

        /// <summary>
        /// Method to delay the scroll
        /// </summary>
        /// <returns></returns>
        private async Task DelayScroll()
        {
            // Scrolling stays blocked for 250 ms after a drop, so the end of a drag does not
            // register as a swipe.
            await Task.Delay(250);
            canScroll = true;
        }

        /// <summary>
        /// Get the first element of set if the returns an empty value
        /// </summary>
        /// <param name="id">The element id</param>
        /// <returns></returns>
        private bool IsRunAttached(int id)
        {
            // Returns false when no thumbnail with this id exists. A neighbour can join only after
            // its thumbnail was hidden, meaning the piece has been placed on the board.
            var running = partsLayout.Children.Where(t => t.ClassId == id.ToString()).FirstOrDefault();
            return running != null && ! running.IsVisible; //Only updates when only mini pieces are visible
        }

        /// <summary>
        /// This method check the collision between pieces
        /// </summary>
        /// <param name="pb">The client piece</param>
        private void CheckPartCollisions(ImagePart pb)
        {
            pb.collisionChecked = true;
            // parts must be 2, 4 or 8. Any other value makes the dictionary indexer throw here and
            // in the separation lookups.
            int join_margin = joinMargin[parts];
            float mt = pb.width / 2; //size puzzle part piece (half)
            double y = pb.rect.Y + mt;
            double x = pb.rect.X + mt;

            ImagePart puzzPartTop = imageParts.Where(t => t.id == pb.topPart).FirstOrDefault();
            ImagePart puzzPartBottom = imageParts.Where(t => t.id == pb.bottomPart).FirstOrDefault();
            ImagePart puzzPartLeft = imageParts.Where(t => t.id == pb.leftPart).FirstOrDefault();
            ImagePart puzzPartRight = imageParts.Where(t => t.id == pb.rightPart).FirstOrDefault();

            // Checking for collision on the top arround
            if (puzzPartTop != null)
            {
                double xtm = puzzPartTop.rect.X + puzzPartTop.width / 2;
                double ytm = puzzPartTop.rect.Y + puzzPartTop.width / 2;
                // Example for 4 parts with width 70: mt is 35 and join_margin / 2 is 12 (integer
                // division). The vertical gap between centres must lie in (23, 60), and the
                // horizontal offset must lie in [-5, 20). A side that is already attached stays
                // attached without a new distance test.
                if (((y - ytm) > mt - join_margin / 2 && (y - ytm) < mt + join_margin && (xtm - x) < rangeH && (xtm - x) >= negRange || puzzPartTop.bottomAttached) && IsRunAttached(puzzPartTop.id))
                {
                    puzzPartTop.bottomAttached = pb.topAttached = true;
                    puzzPartTop.separation.Bottom = separation[parts];
                    pb.separation.Top = separation[parts];
                    // A join with a fixed piece fixes the other piece too. The result then spreads
                    // through the recursive checks.
                    if (pb.isFixed || puzzPartTop.isFixed)
                    {
                        pb.isFixed = puzzPartTop.isFixed = true;
                    }

                    // The recursion visits each connected piece once through collisionChecked. The
                    // flag is cleared after the drop.
                    if (!puzzPartTop.collisionChecked)
                    {
                        CheckPartCollisions(puzzPartTop);
                    }
                }
                else
                {
                    // When the pieces are out of range, both halves of the link are cleared, so
                    // the two flags on either side stay in step.
                    pb.topAttached = puzzPartTop.bottomAttached = false;
                }
            }

            // Checking for collision on bottom arround
            if (puzzPartBottom != null)
            {
                double xpb = puzzPartBottom.rect.X + puzzPartBottom.width / 2;
                double ypb = puzzPartBottom.rect.Y + puzzPartBottom.width / 2;
                if (((ypb - y) > mt - join_margin / 2 && (ypb - y) < mt + join_margin && (x - xpb) < rangeH && (x - xpb) >= negRange || puzzPartBottom.topAttached) && IsRunAttached(puzzPartBottom.id))
                {
                    puzzPartBottom.topAttached = pb.bottomAttached = true;
                    puzzPartBottom.separation.Top = separation[parts];
                    pb.separation.Bottom = separation[parts];

                    if (pb.isFixed || puzzPartBottom.isFixed)
                    {
                        pb.isFixed = puzzPartBottom.isFixed = true;
                    }

                    if (!puzzPartBottom.collisionChecked)
                    {
                        CheckPartCollisions(puzzPartBottom);
                    }
                }
                else
                {
                    pb.bottomAttached = puzzPartBottom.topAttached = false;
                }
            }

            // Checking for collision on the left arround
            if (puzzPartLeft != null)
            {
                double xpl = puzzPartLeft.rect.X + puzzPartLeft.width / 2;
                double ypl = puzzPartLeft.rect.Y + puzzPartLeft.width / 2;
                if (((x - xpl) > mt - join_margin / 2 && (x - xpl) < mt + join_margin && (ypl - y) < rangeH && (ypl - y) >= negRange || puzzPartLeft.rightAttached) && IsRunAttached(puzzPartLeft.id))
                {
                    puzzPartLeft.rightAttached = pb.leftAttached = true;
                    puzzPartLeft.separation.Right = separation[parts];
                    pb.separation.Left = separation[parts];

                    if (pb.isFixed || puzzPartLeft.isFixed)
                    {
                        pb.isFixed = puzzPartLeft.isFixed = true;
                    }

                    if (!puzzPartLeft.collisionChecked)
                    {
                        CheckPartCollisions(puzzPartLeft);
                    }
                }
                else
                {
                    pb.leftAttached = puzzPartLeft.rightAttached = false;
                }
            }

            // Checking for collision on the right arround
            if (puzzPartRight != null)
            {
                double xpr = puzzPartRight.rect.X + puzzPartRight.width / 2;
                double ypr = puzzPartRight.rect.Y + puzzPartRight.width / 2;
                if (((xpr - x) > mt - join_margin / 2 && (xpr - x) < mt + join_margin && (y - ypr) < rangeH && (y - ypr) >= negRange || puzzPartRight.leftAttached) && IsRunAttached(puzzPartRight.id))
                {
                    puzzPartRight.leftAttached = pb.rightAttached = true;
                    puzzPartRight.separation.Left = separation[parts];
                    pb.separation.Right = separation[parts];

                    if (pb.isFixed || puzzPartRight.isFixed)
                    {
                        pb.isFixed = puzzPartRight.isFixed = true;
                    }

                    if (!puzzPartRight.collisionChecked)
                    {
                        CheckPartCollisions(puzzPartRight);
                    }
                }
                else
                {
                    pb.rightAttached = puzzPartRight.leftAttached = false;
                }
            }
        }

        /// <summary>
        /// Auxiliar method to update only the puzzle part param
        /// </summary>
        /// <param name="part"></param>
        /// <param name="aPart"></param>
        /// <param name="nextX"></param>
        /// <param name="nextY"></param>
        /// <param name="fix"></param>
        private void UpdatePart(ImagePart part, ImagePart aPart, double nextX, double nextY, bool fix = false)
        {
            // With fix set, the part moves even if it is fixed, and the recursive spread is
            // skipped. Note that the attachUpdated mark is set on part, not on aPart.
            if (!aPart.isFixed || fix)
            {
                part.attachUpdated = true;
                aPart.posX = nextX;
                aPart.posY = nextY;
                aPart.image.TranslationX = nextX;
                aPart.image.TranslationY = nextY;
                var imageCoords = GetScreenCoordinates(aPart.image);
                aPart.rect = new Rectangle(imageCoords.Item1 + aPart.image.TranslationX, imageCoords.Item2 + aPart.image.TranslationY, aPart.rect.Width, aPart.rect.Height);
                if(!fix)
                    UpdateAttachedParts(aPart, aPart.image.TranslationX, aPart.image.TranslationY);
            }
        }

        /// <summary>
        /// Auxiliar method to update only attached pieces only if the part is not fixed
        /// </summary>
        /// <param name="part"></param>
        /// <param name="nextX"></param>
        /// <param name="nextY"></param>
        private void UpdateOnAttach(ImagePart part, double nextX, double nextY)
        {
            ImagePart top = part.topPart > 0 ? imageParts.Find(obj => obj.id == part.topPart) : null;
            ImagePart bottom = part.bottomPart > 0 ? imageParts.Find(obj => obj.id == part.bottomPart) : null;
            ImagePart left = part.leftPart > 0 ? imageParts.Find(obj => obj.id == part.leftPart) : null;
            ImagePart right = part.rightPart > 0 ? imageParts.Find(obj => obj.id == part.rightPart) : null;

            if (bottom != null && part.bottomAttached && !bottom.attachUpdated)
            {
                ImagePart p = bottom;
                // Moves part, the one being dropped, next to its neighbour p. The offsets are the
                // inverse of those in UpdateAttachedParts.
                UpdatePart(p, part, p.posX, p.posY - p.separation.Top, true);
            }
            if (top != null && part.topAttached && !top.attachUpdated)
            {
                ImagePart p = top;
                UpdatePart(p, part, p.posX, p.posY + p.separation.Bottom, true);
            }
            if (right != null && part.rightAttached && !right.attachUpdated)
            {
                ImagePart p = right;
                UpdatePart(p, part, p.posX - p.separation.Left, p.posY, true);
            }
            if (left != null && part.leftAttached && !left.attachUpdated)
            {
                ImagePart p = left;
                UpdatePart(p, part, p.posX + p.separation.Right, p.posY, true);
            }
        }

        /// <summary>
        /// Auxiliar method to Raise Attached parts
        /// </summary>
        /// <param name="part"></param>
        private void RaiseAttachedParts(ImagePart part)
        {
            ImagePart top = part.topPart > 0 ? imageParts.Find(obj => obj.id == part.topPart) : null;
            ImagePart bottom = part.bottomPart > 0 ? imageParts.Find(obj => obj.id == part.bottomPart) : null;
            ImagePart left = part.leftPart > 0 ? imageParts.Find(obj => obj.id == part.leftPart) : null;
            ImagePart right = part.rightPart > 0 ? imageParts.Find(obj => obj.id == part.rightPart) : null;

            // attachUpdated is the visited mark. UpdateRaiseParts clears it after the walk, so the
            // next walk starts fresh.
            if (bottom != null && part.bottomAttached && !bottom.attachUpdated)
            {
                ImagePart p = bottom;
                puzzleSandbox.RaiseChild(p.image);
                p.attachUpdated = true;
                RaiseAttachedParts(p);
            }
            if (top != null && part.topAttached && !top.attachUpdated)
            {
                ImagePart p = top;
                puzzleSandbox.RaiseChild(p.image);
                p.attachUpdated = true;
                RaiseAttachedParts(p);
            }
            if (right != null && part.rightAttached && !right.attachUpdated)
            {
                ImagePart p = right;
                puzzleSandbox.RaiseChild(p.image);
                p.attachUpdated = true;
                RaiseAttachedParts(p);
            }
            if (left != null && part.leftAttached && !left.attachUpdated)
            {
                ImagePart p = left;
                puzzleSandbox.RaiseChild(p.image);
                p.attachUpdated = true;
                RaiseAttachedParts(p);
            }
        }

        /// <summary>
        /// Auxiliar method to update Attached parts in all cases
        /// </summary>
        private void UpdateAttachedParts(ImagePart part, double nextX, double nextY)
        {
            ImagePart top = part.topPart > 0 ? imageParts.Find(obj => obj.id == part.topPart) : null;
            ImagePart bottom = part.bottomPart > 0 ? imageParts.Find(obj => obj.id == part.bottomPart) : null;
            ImagePart left = part.leftPart > 0 ? imageParts.Find(obj => obj.id == part.leftPart) : null;
            ImagePart right = part.rightPart > 0 ? imageParts.Find(obj => obj.id == part.rightPart) : null;

            if (bottom != null && part.bottomAttached && !bottom.attachUpdated)
            {
                ImagePart p = bottom;
                // The neighbour is placed at the moving part's position plus the stored
                // separation. UpdatePart then recurses from that neighbour.
                UpdatePart(part, p, nextX, nextY + part.separation.Bottom);
            }
            if (top != null && part.topAttached && !top.attachUpdated)
            {
                ImagePart p = top;
                UpdatePart(part, p, nextX, nextY - part.separation.Top);
            }
            if (right != null && part.rightAttached && !right.attachUpdated)
            {
                ImagePart p = right;
                UpdatePart(part, p, nextX + part.separation.Right, nextY);
            }
            if (left != null && part.leftAttached && !left.attachUpdated)
            {
                ImagePart p = left;
                UpdatePart(part, p, nextX - part.separation.Left, nextY);
            }
        }

        /// <summary>
        /// Updates the view when attached part is moving
        /// </summary>
        private void RaiseParts()
        {
            foreach (ImagePart p in imageParts)
            {
                // All attached, unfixed, visible pieces are raised first. Attached pieces are
                // removed from touchedParts so they are not raised twice.
                if (p.image != null && p.image.IsVisible && (IsAttached(p)) && !p.isFixed)
                {
                    puzzleSandbox.RaiseChild(p.image);
                    if (touchedParts.Contains(p))
                    {
                        touchedParts.Remove(p);
                    }
                }
            }

            // Then the loose pieces are raised in drop order. Fixed pieces are never raised, so
            // they stay below the loose ones.
            foreach (ImagePart p in touchedParts)
            {
                if (p.image != null && p.image.IsVisible && !(IsAttached(p)) && !p.isFixed)
                {
                    puzzleSandbox.RaiseChild(p.image);
                }
            }
        }

        /// <summary>
        /// Auxliar method to update Raise and update values
        /// </summary>
        /// <param name="param"></param>
        private void UpdateRaiseParts(ImagePart param)
        {
            RaiseAttachedParts(param);
            foreach (ImagePart p in imageParts)
            {
                p.attachUpdated = false;
            }
        }

        /// <summary>
        /// Auxliar method to updates and reset parts
        /// </summary>
        /// <param name="param"></param>
        /// <param name="posX"></param>
        /// <param name="posY"></param>
        private void UpdateParts(ImagePart param, double posX, double posY)
        {
            UpdateAttachedParts(param, posX, posY);
            foreach (ImagePart p in imageParts)
            {
                p.attachUpdated = false;
            }
        }

        /// <summary>
        /// Check if all parts are fixed
        /// </summary>
        /// <returns>True if has finished, false otherwise</returns>
        private bool HasFinished()
        {
            // An empty list counts as finished.
            foreach (ImagePart p in imageParts)
            {
                if (!p.isFixed)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Gets the elapsed time
        /// </summary>
        /// <returns></returns>
        public string ElapsedTime()
        {
            // Shows "00:00" until at least one full second has been counted.
            if (timerService.Seconds > 0)
            {
                return timerService.ElapsedTimeAsMinSec();
            }
            else
            {
                return "00:00";
            }
        }

        /// <summary>
        /// Gets the finished puzzle elapsed time and returns it if its completed
        /// </summary>
        /// <returns></returns>
        public int GetFinishedPuzzleElapsedTime()
        {
            // Returns 0 unless every part is fixed.
            return HasFinished() ? timerService.Seconds : 0;
        }

        /// <summary>
        /// Deep copies the stream, so we dont lose data when we load images
        /// </summary>
        /// <param name="originalStream"></param>
        /// <returns></returns>
        private Stream DeepCopy(Stream originalStream)
        {
            Stream newStream = new MemoryStream();
            // The source is rewound before and after the copy. This makes it reusable by the next
            // caller, whatever its position was.
            originalStream.Position = 0;
            originalStream.CopyTo(newStream);
            originalStream.Position = 0;
            newStream.Position = 0;
            return newStream;
        }

        /// <summary>
        /// Gets the coordinates of the screen
        /// </summary>
        /// <param name="view">The VisualElement view</param>
        /// <returns></returns>
        public (double, double) GetScreenCoordinates(VisualElement view)
        {
          var x = view.X;
          var y = view.Y;

          // Adds up the layout offsets of the parents until the App is reached. Translations are
          // not included, so callers add the view's own translation themselves.
          if (view.Parent.GetType() != typeof(App))
          {
            var parent = view.Parent as VisualElement;

            while (parent != null)
            {
              x += parent.X;
              y += parent.Y;

              if (parent.Parent.GetType() == typeof(App))
                parent = null;
              else
                parent = parent.Parent as VisualElement;
            }

          }

          return (x, y);
        }
    }
}
