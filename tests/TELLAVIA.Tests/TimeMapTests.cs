/*
 * Checks TimeMap through a subclass that calls its protected paint and mouse handlers directly, so
 * no window or message loop is needed. Pixel and click positions come from the grid layout noted
 * below.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace TELLAVIA.Tests
{
    public class TimeMapTests
    {
        /// <summary>
        /// Paints and presses the control the way Windows Forms does.
        /// </summary>
        class TestMap : TimeMap
        {
            public void PaintOn(Graphics g) { OnPaint(new PaintEventArgs(g, ClientRectangle)); }
            public void Press(int x, int y) { OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }
        }

        // Column j (1 = Sunday) starts at x = 70 + 50 * (j - 1); row r starts at y = 40 + 16 * r.

        [Fact]
        public void PaintFillsASelectedCellBlackAndLeavesTheOthersWhite()
        {
            TestMap map = new TestMap();
            map.Times.Add(new TimeMap.TimeInfo { Day = 2, Time = DateTime.Today });
            using (Bitmap bitmap = new Bitmap(map.Width, map.Height))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.White);
                    map.PaintOn(g);
                }
                // Day 2 at midnight is column 2, row 0, which starts at (120, 40), so (125, 45)
                // lies inside it, while (75, 45) lies in unselected column 1.
                Assert.Equal(Color.Black.ToArgb(), bitmap.GetPixel(125, 45).ToArgb());
                Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(75, 45).ToArgb());
            }
        }

        [Fact]
        public void MouseDownTogglesThatDayAndTimeAndRaisesTheEvent()
        {
            // Pressing a separate map first means the count below would not be 1 if pressing one
            // map changed another's Times.
            new TestMap().Press(125, 61);
            TestMap map = new TestMap();
            int raised = 0;
            map.OnTimeAddedOrRemoved += e => raised++;

            // (125, 61) is column 2 and row 1, since (61 - 40) / 16 rounds down to 1, and the test
            // expects row 1 to be five minutes past midnight.
            map.Press(125, 61);
            Assert.Equal(1, map.Times.Count);
            Assert.Equal(2, map.Times[0].Day);
            Assert.Equal(DateTime.Today.AddMinutes(5), map.Times[0].Time);
            Assert.Equal(1, raised);

            map.Press(125, 61);
            Assert.Equal(0, map.Times.Count);
            Assert.Equal(2, raised);
        }

        [Fact]
        public void ScrollingOrTopIndexMovesTheFirstRowTo0100()
        {
            TestMap scrolled = new TestMap();
            ((VScrollBar)scrolled.Controls[0]).Value = 12;
            TestMap indexed = new TestMap();
            // A scroll value of 12 and a TopIndex of 60 are both expected to put 01:00 in the top
            // row, which (75, 45) hits.
            indexed.TopIndex = 60;
            foreach (TestMap map in new[] { scrolled, indexed })
            {
                map.Press(75, 45);
                Assert.Equal(DateTime.Today.AddHours(1), map.Times[0].Time);
            }
        }
    }
}
