/*
 * Plays puzzles end to end on a started app. Static helpers walk from Home to the puzzle list, the
 * info page and a level, find piece views in the tray, and work out board positions from a
 * 280-unit board. They also send pan gestures in four paced steps. The tests check how the image
 * is cut, how pieces snap to the board and attach to neighbours, that the timer stops once the
 * puzzle is closed, what a missing picture does, and that the finished puzzle's star and points
 * are stored. Reads of Forms elements mostly go through MainLoop.Invoke.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using BelreMex.FormsPuzzle;
using BelreMex.LocalStorage;
using BelreMex.Pages.Components;
using BelreMex.Pages.Home;
using BelreMex.Pages.Puzzle;
using BelreMex.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace BelreMex.Tests
{
    public class PuzzleTests
    {
        /// <summary>
        /// Digs the selected tab's navigation page out of the master-detail and tabbed pages; the
        /// casts throw if the main page has any other shape.
        /// </summary>
        static NavigationPage HomeTab(App app) => MainLoop.Invoke(() => (NavigationPage)((TabbedPage)((MasterDetailPage)app.MainPage).Detail).CurrentPage);

        static PuzzleListPage OpenList(App app)
        {
            var tab = HomeTab(app);
            // The home button whose TriggerParam names PuzzleListPage opens the list; TapView
            // waits until the tab shows it, or fails with the message.
            Device.TapView(MainLoop.Invoke(() => Device.Find<HomeButton>(tab.RootPage, b => b.TriggerParam == typeof(PuzzleListPage).FullName)),
                () => tab.CurrentPage is PuzzleListPage, "the puzzle list did not open");
            return MainLoop.Invoke(() => (PuzzleListPage)tab.CurrentPage);
        }

        /// <summary>The puzzle's bronze, silver and gold stars as the list shows them ("" while it is not listed).</summary>
        static string Stars(PuzzleListPage list, string name) => Device.Find<PuzzleButton>(list, b => b.Text == name) is PuzzleButton button
            ? string.Concat(Device.Find<Grid>(button).Children.OfType<StackLayout>().First().Children.Select(s => s.IsVisible ? "*" : "-")) : "";

        /// <summary>Home → the list → the puzzle's info page → the level: the puzzle page once its pieces are in the tray.</summary>
        static PuzzlePage Play(App app, string name, int parts)
        {
            var page = Open(app, name, parts);
            Device.WaitFor(() => Tray(page).Count == parts * parts && Tray(page).All(t => t.Width > 0), "the pieces are not in the tray");
            return page;
        }

        /// <summary>Home → the list → the puzzle's info page → the level: the puzzle page as it opens.</summary>
        static PuzzlePage Open(App app, string name, int parts)
        {
            var tab = HomeTab(app);
            var list = OpenList(app);
            PuzzleButton button = null;
            // The assignment inside the lambda keeps the button it finds, so WaitFor retries until
            // the list shows the name and the button can then be tapped.
            Device.WaitFor(() => (button = Device.Find<PuzzleButton>(list, b => b.Text == name)) != null, name + " is not listed");
            Device.TapView(button, () => tab.CurrentPage is PuzzleInfoPage, "the info page did not open");
            // Level buttons carry the piece count per side in ClassId, so parts 4 selects the
            // button whose ClassId is "4".
            var level = MainLoop.Invoke(() => Device.Find<CornerRoundButton>(tab.CurrentPage, b => b.ClassId == parts.ToString()));
            // The level opens modally: the tap counts as done once the top modal page is a
            // NavigationPage rooted at a PuzzlePage.
            Device.Tap(level, () => app.MainPage.Navigation.ModalStack.LastOrDefault() is NavigationPage n && n.RootPage is PuzzlePage);
            return MainLoop.Invoke(() => (PuzzlePage)((NavigationPage)app.MainPage.Navigation.ModalStack.Last()).RootPage);
        }

        /// <summary>
        /// The tray is the StackLayout styled PuzzleParts; each child is a piece view whose ClassId
        /// holds the piece id.
        /// </summary>
        static System.Collections.Generic.IList<View> Tray(PuzzlePage page) => Device.Find<StackLayout>(page, s => s.StyleId == "PuzzleParts").Children;

        /// <summary>
        /// The piece model is the CommandParameter of the second gesture recognizer on its tray
        /// view; DragTo uses the first one as the pan.
        /// </summary>
        static ImagePart Piece(PuzzlePage page, int id) => MainLoop.Invoke(() =>
            (ImagePart)((TapGestureRecognizer)Tray(page).First(t => t.ClassId == id.ToString()).GestureRecognizers[1]).CommandParameter);

        static Point At(VisualElement v)
        {
            // Adds X, Y and translation for the element and each ancestor up to the page, giving
            // the top-left corner in page coordinates. For example, a view at x 10 inside a layout
            // at x 40 translated by 5 ends up at 55.
            double x = 0, y = 0;
            for (; v != null && !(v is Page); v = v.Parent as VisualElement)
            {
                x += v.X + v.TranslationX;
                y += v.Y + v.TranslationY;
            }
            return new Point(x, y);
        }

        /// <summary>
        /// Positions come out of layout arithmetic on doubles, so they are compared within a
        /// hundredth.
        /// </summary>
        static bool Near(Point a, Point b) => a.Distance(b) < 0.01;

        static Point Centre(View v) => MainLoop.Invoke(() => At(v).Offset(v.Width / 2, v.Height / 2));

        /// <summary>The cell's centre on the board plus the offset.</summary>
        static Point Cell(PuzzlePage page, ImagePart p, int parts, double dx, double dy)
        {
            var board = Device.Find<BoxView>(page, b => b.StyleId == "PuzzleBackground");
            // The board is taken as 280 square and centred on the background box, so a cell is
            // 280/parts wide. For parts 4 and col 1 this gives x = 70 × 1.5 − 140 = −35 from the
            // board centre.
            return Centre(board).Offset(280d / parts * (p.col + 0.5) - 140 + dx, 280d / parts * (p.row + 0.5) - 140 + dy);
        }

        /// <summary>Drags the piece (from the tray, or on the board) so its centre lands there, with the pan gesture as Android sends it.</summary>
        static void DragTo(PuzzlePage page, int id, Point to)
        {
            var p = Piece(page, id);
            // A piece still visible in the tray is dragged from there; once it has been placed,
            // its image on the board is dragged instead.
            var view = MainLoop.Invoke(() => Tray(page).First(t => t.ClassId == id.ToString()) is View t && t.IsVisible ? t : p.image);
            var pan = (PanGestureRecognizer)view.GestureRecognizers[0];
            // start records the view's position before the pan, so each step can measure how far
            // the view has already moved.
            var start = MainLoop.Invoke(() => At(view));
            var from = Centre(view);
            MainLoop.Invoke(() => pan.SendPanStarted(view, 1));
            for (int step = 1; step <= 4; step++)
            {
                Thread.Sleep(20);
                // The view follows the pan, so each total is taken from where the view now is.
                // Each step asks for a further quarter of the whole move, minus the distance
                // already covered. With a 100-unit move, after step 2 has moved the view 50, step
                // 3 sends 75 − 50 = 25.
                MainLoop.Invoke(() => pan.SendPan(view, (to.X - from.X) * step / 4 - (At(view).X - start.X), (to.Y - from.Y) * step / 4 - (At(view).Y - start.Y), 1));
            }
            Thread.Sleep(100);
            MainLoop.Invoke(() => pan.SendPanCompleted(view, 1));
        }

        [Fact]
        public void TheCutGivesSquaredPartsPiecesWithTheirNeighbours()
        {
            Device.Start();
            var cutter = DependencyService.Get<IImageService>();
            // 300 is no multiple of 8: the remainder is left off.
            foreach (var (parts, size, width) in new[] { (2, 280, 210), (4, 280, 105), (8, 280, 55), (8, 300, 57) })
            {
                // Each case opens its own stream on the fixture picture, and the stream is
                // disposed at the end of that iteration.
                using var picture = File.OpenRead(Path.Combine(Server.Fixture, "cdn", "puzzle", "1.png"));
                var pieces = cutter.DivideImage(picture, parts, size);
                Assert.Equal(Enumerable.Range(1, parts * parts), pieces.Select(p => p.id));
                foreach (var p in pieces)
                {
                    // Pieces are numbered from 1 in row-major order, and 0 means there is no
                    // neighbour past an edge. For parts 4, id 6 is row 1, col 1, with 2 above, 7
                    // to the right, 10 below and 5 to the left.
                    Assert.Equal((p.id - 1) % parts, p.col);
                    Assert.Equal((p.id - 1) / parts, p.row);
                    Assert.Equal((p.row > 0 ? p.id - parts : 0, p.col < parts - 1 ? p.id + 1 : 0, p.row < parts - 1 ? p.id + parts : 0, p.col > 0 ? p.id - 1 : 0),
                        (p.topPart, p.rightPart, p.bottomPart, p.leftPart));
                    Assert.Equal(width, p.width);
                }
                // The first piece's stream is rewound so the bitmap decodes from its start.
                pieces[0].stream.Position = 0;
                Assert.Equal(width, Android.Graphics.BitmapFactory.DecodeStream(pieces[0].stream).Width);
            }
        }

        [Fact]
        public void PiecesSnapToTheBoardAttachToNeighboursAndMoveAsAGroup()
        {
            using var server = new Server();
            var page = Play(StartUpTests.FirstLaunch(Device.NewFolder()), "Midori Park", 4);
            // P reads the piece model afresh on each call, so the checks see its current isFixed
            // and attachment flags.
            ImagePart P(int id) => Piece(page, id);

            // An edge piece snaps within 10 of its cell, not 15 off.
            DragTo(page, 1, Cell(page, P(1), 4, 15, 0));
            Assert.False(P(1).isFixed);
            DragTo(page, 1, Cell(page, P(1), 4, 4, -3));
            // The snapped centre lands at offset (−1, −0.5) from the computed cell centre, and the
            // check expects exactly that point.
            Device.WaitFor(() => P(1).isFixed && Near(Centre(P(1).image), Cell(page, P(1), 4, -1, -0.5)), "1 did not snap");

            // Too far for the board, but beside the fixed 1: it attaches and is fixed to its cell.
            DragTo(page, 2, Cell(page, P(2), 4, 0, -12));
            Device.WaitFor(() => P(2).leftAttached && P(2).isFixed && Near(Centre(P(2).image), Cell(page, P(2), 4, -1, -0.5)), "2 did not attach to 1");

            // Two loose pieces: the one dropped keeps its place and pulls its neighbour into line.
            DragTo(page, 16, Cell(page, P(6), 4, 0, 0));
            // Piece 15 goes 66 left of piece 16 and 8 lower; that is close to the 70 that makes
            // one cell at 4 parts, so the two attach.
            var at = Cell(page, P(6), 4, -70 + 4, 8);
            DragTo(page, 15, at);
            // After attaching, 15 stays where it was dropped and 16 sits exactly one cell (70) to
            // its right, still not fixed.
            Device.WaitFor(() => P(15).rightAttached && Near(Centre(P(16).image), at.Offset(70, 0)) && Near(Centre(P(15).image), at) && !P(16).isFixed, "16 was not pulled beside 15");

            // The group follows the dragged piece and snaps with it.
            DragTo(page, 15, Cell(page, P(15), 4, 3, 3));
            // Dropping 15 within 3 of its cell snaps both pieces, so 16 lands on its own cell too.
            Device.WaitFor(() => P(15).isFixed && P(16).isFixed && Near(Centre(P(16).image), Cell(page, P(16), 4, -1, -0.5)), "the group did not snap");
        }

        [Fact]
        public void AClosedPuzzleStopsItsTimerAndAMissingPictureMakesNoPuzzle()
        {
            // The served puzzle list has the picture path puzzle/2.png replaced with
            // puzzle/none.png, which the second half of the test opens as its missing picture.
            using var server = new Server(Server.FixtureWith("json/puzzle/en.json", json => json.Replace("puzzle/2.png", "puzzle/none.png")));
            var app = StartUpTests.FirstLaunch(Device.NewFolder());
            var page = Play(app, "Sunset over Belre Bay", 2);
            var close = MainLoop.Invoke(() => ((NavigationPage)page.Parent).ToolbarItems[0]);
            // Activating the first toolbar item closes the puzzle; the close counts as done once
            // the page's navigation parent has been detached.
            Device.Touch(((IMenuItemController)close).Activate, () => page.Parent.Parent == null, "the puzzle did not close");
            var timer = MainLoop.Invoke(() => Device.Find<Label>(page, l => l.StyleId == "timerLabel"));
            // The timer label is read after 600 ms and again 1.2 s later; a running timer would
            // pass at least one second between the two reads and change the text.
            Thread.Sleep(600);
            var shown = MainLoop.Invoke(() => timer.Text);
            Thread.Sleep(1200);
            Assert.Equal(shown, MainLoop.Invoke(() => timer.Text));

            var crashes = new List<Exception>();
            // Exceptions thrown on the main loop are collected while the puzzle without a picture
            // opens, and finally removes the handler so later tests are unaffected.
            MainLoop.Unhandled += crashes.Add;
            try
            {
                page = Open(app, "Midori Park", 2);
                // WaitFor returning false after 2 s means nothing crashed; if something did, the
                // assertion message lists the exceptions.
                Assert.False(MainLoop.WaitFor(() => crashes.Count > 0, TimeSpan.FromSeconds(2)), string.Concat(crashes));
                Assert.Empty(MainLoop.Invoke(() => Tray(page)));
            }
            finally
            {
                MainLoop.Unhandled -= crashes.Add;
            }
        }

        [Fact]
        public void TheFinishedPuzzleShowsItsTimeAndKeepsItsStarAndPoints()
        {
            var folder = Device.NewFolder();
            using var server = new Server();
            var app = StartUpTests.FirstLaunch(folder);
            var page = Play(app, "Sunset over Belre Bay", 2);
            // Each of the four pieces of the 2-part puzzle is dropped at offset (4, −3) from its
            // cell, which is within snapping range.
            foreach (var id in new[] { 4, 1, 3, 2 })
                DragTo(page, id, Cell(page, Piece(page, id), 2, 4, -3));

            Device.WaitFor(() => app.MainPage.Navigation.ModalStack.LastOrDefault() is PuzzleFinishPage, "the finish page did not open");
            var time = MainLoop.Invoke(() => Device.Find<Label>(app.MainPage.Navigation.ModalStack.Last(), l => l.StyleId == "TimeTitle").Text);
            // The time is matched against the translated completion text with the pattern 00:0
            // followed by a digit, so the puzzle must be finished in under ten seconds.
            Assert.Matches(string.Format(Localization.Translate.Get("PuzzleComplete"), "00:0\\d"), time);
            using (var db = new DbPuzzle())
                Device.WaitFor(() => db.GetItems().Count(i => i.Id == 1 && i.Clear04 && !i.Clear16 && !i.Clear64) == 1, "the bronze star is not saved");
            Assert.Equal(1, DependencyService.Get<IDataStore>().GetInt("Points.Puzzle", 0));
            // The list is still second on the home tab's navigation stack, underneath the modal
            // finish page.
            var list = MainLoop.Invoke(() => (PuzzleListPage)HomeTab(app).Navigation.NavigationStack[1]);
            Device.WaitFor(() => Stars(list, "Sunset over Belre Bay") == "*--", "the list shows no bronze star");

            // After a restart the star stays, with the list from the server and from puzzle.db3 without it.
            app = StartUpTests.LaterLaunch(folder);
            list = OpenList(app);
            Device.WaitFor(() => Stars(list, "Sunset over Belre Bay") == "*--", "the star is gone after a restart");
            // The list is popped without animation, so OpenList pushes a fresh one.
            MainLoop.Invoke(() => HomeTab(app).PopAsync(false));
            // Pointing the API at port 9 on the loopback address leaves no server to answer the
            // next time the list opens.
            Common.Constants.ApiUrl = "http://127.0.0.1:9/";
            list = OpenList(app);
            Device.WaitFor(() => Stars(list, "Sunset over Belre Bay") == "*--", "the star is gone offline");
        }
    }
}
