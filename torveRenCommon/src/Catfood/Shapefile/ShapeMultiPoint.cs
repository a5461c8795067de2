using System;
using System.Collections.Specialized;
using System.Data;

namespace _torveRen.Common.Catfood.Shapefile
{
    /// <summary>
    /// Represents a Multipoint shape.
    /// </summary>
    public class ShapeMultiPoint : Shape
    {
        private RectangleD _boundingBox;
        private PointD[] _points;

        /// <summary>
        /// Initializes a new instance of the <see cref="ShapeMultiPoint"/> class.
        /// </summary>
        /// <param name="recordNumber">Record sequence number in shape file, starting on 1.</param>
        /// <param name="metadata">Metadata associated to this shape.</param>
        /// <param name="dataRecord">Data row with attributes from attribute table.</param>
        /// <param name="shapeData">Shape data from main file.</param>
        /// <exception cref="ArgumentNullException">Input <see cref="byte"/> array is null.</exception>
        /// <exception cref="InvalidOperationException">Input <see cref="byte"/> array is invalid.</exception>
        protected internal ShapeMultiPoint(int recordNumber, StringDictionary metadata, IDataRecord dataRecord, byte[] shapeData)
            : base(ShapeType.MultiPoint, recordNumber, metadata, dataRecord)
        {
            if (shapeData == null)
                throw new ArgumentNullException("shapeData");
            // The header takes 48 bytes: the bounding box starts at offset 12 and runs to 43, and
            // the point count sits at 44..47. Anything shorter cannot hold the count.
            if (shapeData.Length < 48)
                throw new InvalidOperationException("Invalid shape data");
            _boundingBox = ParseBoundingBox(shapeData, 12, ProvidedOrder.Little);
            int nPoints = EndianBitConverter.ToInt32(shapeData, 44, ProvidedOrder.Little);
            // Each point takes 16 bytes, so 3 points need exactly 48 + 48 = 96 bytes. Extra or
            // missing bytes reject the record, and so does a negative count, because the length is
            // already at least 48.
            if (shapeData.Length != 48 + 16 * nPoints)
                throw new InvalidOperationException("Invalid shape data");
            _points = new PointD[nPoints];
            // For point i, X is at 48 + 16*i and Y is 8 bytes later.
            for (int i = 0; i < nPoints; i++)
                _points[i] = new PointD(
                    EndianBitConverter.ToDouble(shapeData, 48 + 16 * i, ProvidedOrder.Little),
                    EndianBitConverter.ToDouble(shapeData, 56 + 16 * i, ProvidedOrder.Little));
        }

        /// <summary>
        /// Bounding box which includes every point between <see cref="ShapeMultiPoint.Points"/>.
        /// </summary>
        public RectangleD BoundingBox
        {
            get { return _boundingBox; }
        }

        /// <summary>
        /// Array of points included on this MultiPoint.
        /// </summary>
        public PointD[] Points
        {
            get { return _points; }
        }
    }
}
