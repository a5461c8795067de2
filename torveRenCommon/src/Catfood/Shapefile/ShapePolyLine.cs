using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;

namespace _torveRen.Common.Catfood.Shapefile
{
    /// <summary>
    /// Represents a PolyLine shape.
    /// </summary>
    public class ShapePolyLine : Shape
    {
        /// <summary>
        /// These fields are internal, not private. The data-row-only constructor never sets them,
        /// so they stay null unless code elsewhere in the assembly assigns them.
        /// </summary>
        internal RectangleD _boundingBox;
        internal List<PointD[]> _parts;

        /// <summary>
        /// Initializes a class instance from a data row only (main file is not being parsed).
        /// </summary>
        protected internal ShapePolyLine(int recordNumber, StringDictionary metadata, IDataRecord dataRecord)
            : base(ShapeType.PolyLine, recordNumber, metadata, dataRecord)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ShapePolyLine"/> class.
        /// </summary>
        /// <param name="recordNumber">Record sequence number in shape file, starting on 1.</param>
        /// <param name="metadata">Metadata associated to this shape.</param>
        /// <param name="dataRecord">Data row with attributes from attribute table.</param>
        /// <param name="shapeData">Shape data from main file.</param>
        /// <exception cref="ArgumentNullException">Input <see cref="byte"/> array is null.</exception>
        /// <exception cref="InvalidOperationException">Input <see cref="byte"/> array is invalid.</exception>
        protected internal ShapePolyLine(int recordNumber, StringDictionary metadata, IDataRecord dataRecord, byte[] shapeData)
            : base(ShapeType.PolyLine, recordNumber, metadata, dataRecord)
        {
            // Checks on shapeData are left to the shared helper. This constructor does none of its
            // own before parsing.
            ParsePolyLineOrPolygon(shapeData, out _boundingBox, out _parts);
        }

        /// <summary>
        /// Bounding box that includes every part contained in line.
        /// </summary>
        public RectangleD BoundingBox
        {
            get { return _boundingBox; }
        }

        /// <summary>
        /// Array of point arrays contained in line. Most shapes have a single distinct part, but
        /// multipart shapes often exist.
        /// </summary>
        public List<PointD[]> Parts
        {
            // This returns the live list, not a copy, so edits by callers change this shape. It is
            // null when the shape was built from a data row only.
            get { return _parts; }
        }
    }
}
