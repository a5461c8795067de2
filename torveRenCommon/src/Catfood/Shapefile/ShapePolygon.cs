using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;

namespace _torveRen.Common.Catfood.Shapefile
{
    /// <summary>
    /// Represents a Polygon shape.
    /// </summary>
    public class ShapePolygon : Shape
    {
        private RectangleD _boundingBox;
        private List<PointD[]> _parts;

        /// <summary>
        /// Initializes a new instance of the <see cref="ShapePolygon"/> class.
        /// </summary>
        /// <param name="recordNumber">Record sequence number in shape file, starting on 1.</param>
        /// <param name="metadata">Metadata associated to this shape.</param>
        /// <param name="dataRecord">Data row with attributes from attribute table.</param>
        /// <param name="shapeData">Shape data from main file.</param>
        /// <exception cref="ArgumentNullException">Input <see cref="byte"/> array is null.</exception>
        /// <exception cref="InvalidOperationException">Input <see cref="byte"/> array is invalid.</exception>
        protected internal ShapePolygon(int recordNumber, StringDictionary metadata, IDataRecord dataRecord, byte[] shapeData)
            : base(ShapeType.Polygon, recordNumber, metadata, dataRecord)
        {
            // Polylines and polygons share one record layout and are parsed by the same helper.
            // Only the ShapeType given to the base constructor tells them apart.
            ParsePolyLineOrPolygon(shapeData, out _boundingBox, out _parts);
        }

        /// <summary>
        /// Bounding box that includes every part contained in polygon.
        /// </summary>
        public RectangleD BoundingBox
        {
            get { return _boundingBox; }
        }

        /// <summary>
        /// Array of point arrays contained in polygon. Most shapes have a single distinct part, but
        /// multipart shapes often exist.
        /// </summary>
        public List<PointD[]> Parts
        {
            // This returns the live list, not a copy, so a caller who adds or removes parts
            // changes this polygon.
            get { return _parts; }
        }
    }
}
