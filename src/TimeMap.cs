/*
 * Draws a weekly schedule grid as a user control: seven columns from Sunday to Saturday and rows
 * at five-minute steps starting from TimeIndex, with a black cell for each day and time held in
 * Times. A mouse down on a cell toggles that entry through TimeCollection.Add, repaints and raises
 * OnTimeAddedOrRemoved. The scroll bar and TopIndex both set TimeIndex to midnight today plus an
 * offset. Paint and MouseDown walk the same rows and columns from TimeIndex. Paint advances
 * HeaderStartX while drawing headers and resets it before anything else reads it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
namespace TELLAVIA
{
    public class TimeMap : System.Windows.Forms.UserControl
    {
        private System.Drawing.Image header_image;
        private VScrollBar vScrollBar1;
        private Image header_seperator;
        public delegate void TimeAdded(EventArgs e);

        public event TimeAdded OnTimeAddedOrRemoved;

        /// <summary>
        /// ArrayList of TimeInfo entries in which Add works as a toggle: a matching day and time of
        /// day is removed instead of added twice, so entries added only through this Add appear at
        /// most once.
        /// </summary>
        public class TimeCollection : ArrayList
        {
            public TimeInfo this[int index]
            {
                get { return (TimeInfo)base[index]; }
                set { base[index] = value; }
            }

            /// <summary>
            /// Returns -1 when an existing match was removed, otherwise the index of the new entry.
            /// </summary>
            public int Add(TimeInfo value)
            {
                for (int i = 0; i < Count; i++)
                {
                    // Only the time of day is compared, so entries still match after midnight.
                    if ((value.Day == this[i].Day) && (value.Time.TimeOfDay == this[i].Time.TimeOfDay))
                    {
                        this.RemoveAt(i);
                        return -1;
                    }
                }
                return base.Add(value); 
            }

            /// <summary>
            /// Index of the first entry with the same day and time of day, or -1; Paint uses it to
            /// decide which cells to fill.
            /// </summary>
            public int Find(TimeInfo value)
            {
                for (int i = 0; i < Count; i++)
                {
                    if ((value.Day == this[i].Day) && (value.Time.TimeOfDay == this[i].Time.TimeOfDay))
                    {
                        return i;
                    }
                }
                return -1;
            }

        }
        /// <summary>
        /// Day counts columns from 1 for Sunday to 7 for Saturday; only the time of day in Time is
        /// ever compared.
        /// </summary>
        public class TimeInfo
        {
            public DateTime Time;
            public int Day;
        }

        public TimeCollection Times = new TimeCollection();

        public int _topIndex;

        /// <summary>
        /// Left edge of the first day column; Paint advances it while drawing headers and then puts
        /// it back to 70.
        /// </summary>
        private int HeaderStartX = 70;
        public int HeaderWidth = 50;

        /// <summary>
        /// Y of the first time row; each following row is TimeHeight (16) pixels lower.
        /// </summary>
        public int TimesStartY = 40;
        /// <summary>
        /// Time shown in the top row: midnight today plus a whole number of minutes.
        /// </summary>
        private DateTime TimeIndex = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);

        private int TimeHeight = 16;


        public TimeMap()
        {
            InitializeComponent();


            header_image = TELLAVIA.Properties.Resources.header;
        }


        /// <summary>
        /// Takes minutes past midnight, whereas the scroll bar value counts five-minute rows, so
        /// TopIndex 90 starts the grid at 01:30. Setting it neither moves the scroll bar nor
        /// repaints.
        /// </summary>
        public int TopIndex
        {
            get
            {
                return _topIndex;
            }
            set
            {
                _topIndex = value;
                TimeIndex = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                TimeIndex = TimeIndex.AddMinutes(value);
            }
        }


        private void TimeMap_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            // A day's filled cell starts 20 pixels left of XFORTIMES, giving x 70 for Sunday and
            // 120 for Monday.
            int DaysX = HeaderStartX + 5;
            int XFORTIMES = HeaderStartX + 20;
            int TimesX = 10;
            int TimesY = TimesStartY;
            System.Drawing.Font ArialSmall = new System.Drawing.Font("Arial", 7);
            System.Drawing.Font ArialNormal = new System.Drawing.Font("Arial", 8);
            DateTime tmp_time = TimeIndex;
            TimeInfo info = new TimeInfo();

            // Each header image is 150 pixels wide but the columns step by 50, so the images
            // overlap; after the loop HeaderStartX is 420.
            for (int i = 0; i < 7; i++)
            {
                e.Graphics.DrawImage(header_image, HeaderStartX, 0, HeaderWidth+100, 21);
                HeaderStartX += HeaderWidth;
                e.Graphics.DrawLine(Pens.LightGray, new Point(HeaderStartX, 21), new Point(HeaderStartX, this.Height));
            }
            // Column i = 0 is Sunday, which matches Day = 1 in the cell loop below.
            for (int i = 0; i < 7; i++)
            {


                if (i == 0)
                {
                    e.Graphics.DrawString("Sunday", ArialSmall, Brushes.Black, DaysX, 3);

                }
                if (i == 1)
                {
                    e.Graphics.DrawString("Monday", ArialSmall, Brushes.Black, DaysX, 3);
                }
                if (i == 2)
                {
                    e.Graphics.DrawString("Tuesday", ArialSmall, Brushes.Black, DaysX, 3);
                }
                if (i == 3)
                {
                    e.Graphics.DrawString("Wednesday", ArialSmall, Brushes.Black, DaysX-6, 3);
                }
                if (i == 4)
                {
                    e.Graphics.DrawString("Thursday", ArialSmall, Brushes.Black, DaysX, 3);
                }
                if (i == 5)
                {
                    e.Graphics.DrawString("Friday", ArialSmall, Brushes.Black, DaysX+6, 3);
                }
                if (i == 6)
                {
                    e.Graphics.DrawString("Saturday", ArialSmall, Brushes.Black, DaysX, 3);
                }

                DaysX += HeaderWidth;
            }

            // Restores the first column position so the next paint and MouseDown start from x = 70
            // again.
            HeaderStartX = 70;
            for (int i = 0; i < ReturnMaxVisible(); i++)
            {
                e.Graphics.DrawString(tmp_time.ToShortTimeString(), ArialNormal, Brushes.Black, new PointF(TimesX, TimesY));
                for (int j = 1; j <= 7; j++)
                {
                    // tmp_time.Hour never reaches 24, so no row is skipped on any date.
                    if (tmp_time.Hour != 24)
                    {
                        // One TimeInfo is reused for every lookup because Find only compares it
                        // and does not keep it.
                        info.Time = tmp_time;
                        info.Day = j;

                        if (Times.Find(info) != -1)
                        {
                            e.Graphics.FillRectangle(Brushes.Black, new Rectangle(XFORTIMES - 20, TimesY, 50, 14));
                        }
                        XFORTIMES += HeaderWidth;
                    }
                }
                TimesY += TimeHeight;
                // Stops after 23:55 so the rows do not wrap into the next day; with TimeIndex at
                // 23:50 only two rows are drawn.
                if ((tmp_time.Hour == 23) && (tmp_time.Minute == 55))
                    break;
                tmp_time = tmp_time.AddMinutes(5);
                XFORTIMES = HeaderStartX + 20;
            }
            // A grey background marks the disabled state, in which MouseDown ignores clicks.
            if (!(this.Enabled))
            {
                this.BackColor = SystemColors.Control;
            }
            else
            {
                this.BackColor = Color.White;
            }
            ArialSmall.Dispose();
            ArialNormal.Dispose();

            // 296 with the default LargeChange of 10 gives a top value of 287, i.e. 287 × 5 = 1435
            // minutes, 23:55, so every row can be scrolled into view.
            vScrollBar1.Maximum = 296;
        }

        private int ReturnMaxVisible()
        {
            return this.Height - TimesStartY / TimeHeight ;
        }

        private void vScrollBar1_ValueChanged(object sender, System.EventArgs e)
        {
            TimeIndex = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
            // Each scroll step moves the top row by five minutes, so value 12 starts the grid at
            // 01:00.
            TimeIndex = TimeIndex.AddMinutes(vScrollBar1.Value * 5);
            this.Invalidate();
        }

        private void TimeMap_Load(object sender, System.EventArgs e)
        {
            // Keeps the scroll bar at full height against the right edge; Resize later updates
            // only its height.
            vScrollBar1.Height = this.Height;
            vScrollBar1.Location = new Point(this.Width - 16, 0);
        }

        private void TimeMap_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
        }

        private void TimeMap_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (this.Enabled)
            {
                // Walks the same rows as Paint. Day j accepts x from DaysX - 20 up to DaysX + 19,
                // so Sunday covers 70 to 109 and Monday 120 to 159. Row i covers the 16 pixels
                // starting at TimesStartY + 16 × i.
                int DaysX;
                DaysX = HeaderStartX + 20;
                int Y = TimesStartY;
                DateTime tmp_time = TimeIndex;
                // A new TimeInfo is made for each mouse down because Times.Add may keep this
                // object. Cells do not overlap, so at most one cell matches per click.
                TimeInfo info = new TimeInfo();
                for (int i = 0; i < ReturnMaxVisible(); i++)
                {
                    for (int j = 1; j <= 7; j++)
                    {
                        if ((e.X >= DaysX - 20 && e.X < (DaysX - 20 + 40)) && (e.Y >= Y && e.Y < (Y + TimeHeight)))
                        {
                            info.Day = j;
                            info.Time = tmp_time;
                            // Toggles the cell: it is added, or removed if it was already marked.
                            Times.Add(info);
                        }
                        DaysX += HeaderWidth;
                    }

                    if ((tmp_time.Hour == 23) && (tmp_time.Minute == 55))
                        break;
                    tmp_time = tmp_time.AddMinutes(5);
                    DaysX = HeaderStartX + 20;
                    Y += TimeHeight;
                }
                this.Invalidate();
                // Raised on every enabled mouse down, even when no cell was hit.
                if (OnTimeAddedOrRemoved != null)
                    OnTimeAddedOrRemoved(new EventArgs());
            }
        }

        private void TimeMap_Resize(object sender, System.EventArgs e)
        {
            vScrollBar1.Height = this.Height;
        }

        private void InitializeComponent()
        {
            this.vScrollBar1 = new System.Windows.Forms.VScrollBar();
            this.SuspendLayout();
            // vScrollBar1
            this.vScrollBar1.Location = new System.Drawing.Point(288, 0);
            this.vScrollBar1.Name = "vScrollBar1";
            this.vScrollBar1.Size = new System.Drawing.Size(17, 198);
            this.vScrollBar1.TabIndex = 0;
            this.vScrollBar1.ValueChanged += new System.EventHandler(this.vScrollBar1_ValueChanged);
            this.Controls.Add(this.vScrollBar1);
            this.DoubleBuffered = true;
            this.Name = "TimeMap";
            this.Size = new System.Drawing.Size(305, 198);
            this.Load += new System.EventHandler(this.TimeMap_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.TimeMap_Paint);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.TimeMap_MouseClick);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TimeMap_MouseDown);
            this.Resize += new System.EventHandler(this.TimeMap_Resize);
            this.ResumeLayout(false);

        }

        private void TimeMap_Load_1(object sender, EventArgs e)
        {

        }
    }
}
