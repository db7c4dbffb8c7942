using System;
using System.Drawing;
using System.Windows.Forms;

namespace GraphicGrid
{
    /// <summary>
    /// Draws a table of bool cells (rows x columns) as a grid of filled and empty squares, with a
    /// label before each row and an hour mark every ColumnsPerHour columns. A click toggles the
    /// cell under the mouse in the table itself and raises CellToggled.
    /// </summary>
    public class GraphicGrid : Control
    {
        private const int LABEL_WIDTH = 40;
        private const int HEADER_HEIGHT = 18;

        private bool[,] m_bTable = new bool[1, 1];
        public string[] m_strRowLabels = new string[0];
        public int m_iColumnsPerHour = 2;

        public event EventHandler CellToggled;

        public GraphicGrid()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
            BackColor = Color.White;
        }

        public bool[,] Table
        {
            get { return m_bTable; }
            set { m_bTable = value; Invalidate(); }
        }

        private float CellWidth
        {
            get { return (float)(Width - LABEL_WIDTH - 1) / m_bTable.GetLength(1); }
        }

        private float CellHeight
        {
            get { return (float)(Height - HEADER_HEIGHT - 1) / m_bTable.GetLength(0); }
        }

        /// <summary>
        /// The cell at a point of the control, or false when the point lies outside the cells.
        /// </summary>
        public bool CellAt(Point pt, out int iRow, out int iCol)
        {
            iRow = (int)Math.Floor((pt.Y - HEADER_HEIGHT) / CellHeight);
            iCol = (int)Math.Floor((pt.X - LABEL_WIDTH) / CellWidth);
            return iRow >= 0 && iRow < m_bTable.GetLength(0) && iCol >= 0 && iCol < m_bTable.GetLength(1);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            int iRow, iCol;
            if (e.Button == MouseButtons.Left && CellAt(e.Location, out iRow, out iCol))
            {
                m_bTable[iRow, iCol] = !m_bTable[iRow, iCol];
                Invalidate();
                if (CellToggled != null)
                {
                    CellToggled(this, EventArgs.Empty);
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            float fW = CellWidth;
            float fH = CellHeight;
            for (int iCol = 0; iCol < m_bTable.GetLength(1); iCol += m_iColumnsPerHour * 2)
            {
                g.DrawString((iCol / m_iColumnsPerHour).ToString(), Font, Brushes.Black, LABEL_WIDTH + iCol * fW, 2);
            }
            for (int iRow = 0; iRow < m_bTable.GetLength(0); iRow++)
            {
                float fY = HEADER_HEIGHT + iRow * fH;
                if (iRow < m_strRowLabels.Length)
                {
                    g.DrawString(m_strRowLabels[iRow], Font, Brushes.Black, 2, fY + (fH - Font.Height) / 2);
                }
                for (int iCol = 0; iCol < m_bTable.GetLength(1); iCol++)
                {
                    RectangleF rc = new RectangleF(LABEL_WIDTH + iCol * fW, fY, fW, fH);
                    if (m_bTable[iRow, iCol])
                    {
                        g.FillRectangle(Brushes.SteelBlue, rc);
                    }
                    g.DrawRectangle(iCol % m_iColumnsPerHour == 0 ? Pens.Gray : Pens.LightGray, rc.X, rc.Y, rc.Width, rc.Height);
                }
            }
        }
    }
}
