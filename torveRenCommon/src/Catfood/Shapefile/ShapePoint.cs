using System;
using System.Collections.Specialized;
using System.Data;

namespace _torveRen.Common.Catfood.Shapefile
{
    /// <summary>
    /// Represents a Point shape.
    /// </summary>
    public class ShapePoint : Shape
    {
        private PointD _point;

        /// <summary>
        /// Initializes a new instance of the <see cref="ShapePoint"/> class.
        /// </summary>
        /// <param name="recordNumber">Record sequence number in shape file, starting on 1.</param>
        /// <param name="metadata">Metadata associated to this shape.</param>
        /// <param name="dataRecord">Data row with attributes from attribute table.</param>
        /// <param name="shapeData">Shape data from main file.</param>
        /// <exception cref="ArgumentNullException">Input <see cref="byte"/> array is null.</exception>
        /// <exception cref="InvalidOperationException">Input <see cref="byte"/> array is invalid.</exception>
        protected internal ShapePoint(int recordNumber, StringDictionary metadata, IDataRecord dataRecord, byte[] shapeData)
            : base(ShapeType.Point, recordNumber, metadata, dataRecord)
        {
            if (shapeData == null)
                throw new ArgumentNullException("shapeData");
            // The length must be exactly 28. X is at offset 12 and Y at offset 20, each an 8-byte
            // little-endian double, and Y ends at byte 28. Any other length is rejected rather
            // than partly read.
            if (shapeData.Length != 28)
                throw new InvalidOperationException("Invalid shape data");
            _point = new PointD(
                EndianBitConverter.ToDouble(shapeData, 12, ProvidedOrder.Little),
                EndianBitConverter.ToDouble(shapeData, 20, ProvidedOrder.Little));
        }

        /// <summary>
        /// XY point representing shape.
        /// </summary>
        public PointD Point
        {
            get { return _point; }
        }
    }
}
