using System;
using Newtonsoft.Json;

namespace PritaRen.Core.Telemetry.Configuration
{
    /// <summary>
    /// A named grid of telemetry cells: what each cell shows, each row's share of the panel's
    /// height and each cell's share of its row's width (fractions of the whole panel, as the
    /// dashboard saves them after a resize).
    /// </summary>
    public class TelemetryPanel<T>
    {
        [JsonProperty]
        private T[][] _cells = { new T[1] };
        [JsonProperty]
        private float[] _rowWeights = { 1f };
        [JsonProperty]
        private float[][] _colWidths = { new[] { 1f } };

        public string Name { get; set; }

        public bool Enabled { get; set; } = true;

        public int RowCount { get; set; } = 1;

        public int ColumnCount { get; set; } = 1;

        public T CellMap(int row, int col)
        {
            return row < _cells.Length && col < _cells[row].Length ? _cells[row][col] : default;
        }

        public void SetCellMap(int row, int col, T value)
        {
            _cells[row][col] = value;
        }

        public float RowWeight(int row)
        {
            return _rowWeights[row];
        }

        public void SetRowWeight(int row, float weight)
        {
            _rowWeights[row] = weight;
        }

        public float ColWidth(int row, int col)
        {
            return _colWidths[row][col];
        }

        public void SetColWidth(int row, int col, float width)
        {
            _colWidths[row][col] = width;
        }

        /// <summary>
        /// Takes RowCount and ColumnCount as the grid's new size: the cells that still fit keep
        /// what they show, and the rows and columns share the panel equally again.
        /// </summary>
        public void Resize()
        {
            var cells = new T[RowCount][];
            _rowWeights = new float[RowCount];
            _colWidths = new float[RowCount][];
            for (int row = 0; row < RowCount; row++)
            {
                cells[row] = new T[ColumnCount];
                for (int col = 0; col < ColumnCount; col++)
                {
                    cells[row][col] = CellMap(row, col);
                }
                _rowWeights[row] = 1f / RowCount;
                _colWidths[row] = new float[ColumnCount];
                Array.Fill(_colWidths[row], 1f / ColumnCount);
            }
            _cells = cells;
        }
    }
}
