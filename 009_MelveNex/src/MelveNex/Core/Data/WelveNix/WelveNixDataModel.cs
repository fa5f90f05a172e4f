using System;
using System.Collections.Generic;
using System.Linq;
using MelveNex.Core.PrimalRoutines;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Profiling;
using Random = UnityEngine.Random;

namespace MelveNex.Core.Data.WelveNix
{
    /// <summary>
    /// This class gather in-memory data that comes from a ResourceTree (two models : the header (json part) and the data part.
    /// More information of the ResourceTree can be found in PrimalReferenceResource class constructor
    /// </summary>
    public class WelveNixStructRawData
    {
        // header containing dimensions and meta data
        public readonly WelveNixGridHeader Header;

        // data grid with associated playback methods
        public readonly WelveNixGrid Grid;

        /// <summary>
        /// Constructor basically assign header ad LE Grid
        /// </summary>
        /// <param name="header"></param>
        /// <param name="grid"></param>
        public WelveNixStructRawData(WelveNixGridHeader header, WelveNixGrid grid)
        {
            Grid = grid;
            Header = header;
        }
    }

    /// <summary>
    /// This class stores and prepares all data necessary to draw structured/regular grids (like datacube)
    /// It is a representation of the WelveNix data.json part that states the shape of the datacube, the original bounding box and the data shape
    /// </summary>
    public class WelveNixGridHeader
    {
        /// <summary>A list of strings describing the different values held in the grids, including "time" for grids over multiple timesteps.</summary>
        [JsonProperty("grid_attr_names")] public List<string> GridAttrNames;

        // the number of vertices in each dimension
        [JsonProperty("x")] public int ShapeX;
        [JsonProperty("y")] public int ShapeY;
        [JsonProperty("z")] public int ShapeZ;

        // the coordinates of the axis-aligned bounding box
        [JsonProperty("x_min")] public float XMin;
        [JsonProperty("x_max")] public float XMax;
        [JsonProperty("y_min")] public float YMin;
        [JsonProperty("y_max")] public float YMax;
        [JsonProperty("z_min")] public float ZMin;
        [JsonProperty("z_max")] public float ZMax;
        public bool IsExtentSet = false;

        /// <summary>
        /// The getter always returns four values, with NTimeSlices last. The setter needs at least
        /// three values. With exactly three it keeps the current NTimeSlices. With four the last
        /// one sets it, and any length above four throws.
        /// </summary>
        [JsonProperty("data_shape")]
        public int[] DataShape
        {
            get
            {
                int[] d = {ShapeX, ShapeY, ShapeZ, NTimeSlices};
                return d;
            }
            set
            {
                ShapeX = value[0];
                ShapeY = value[1];
                ShapeZ = value[2];
                if (value.Length == 4)
                {
                    NTimeSlices = value[3];
                }
                else if (value.Length >= 4)
                {
                    throw new Exception($"Number of dimensions ({value.Length}) for RegularGrid not supported");
                }
            }
        }

        [JsonProperty("extent")]
        public float[] Extent
        {
            get
            {
                float[] d = {XMin, XMax, YMin, YMax, ZMin, ZMax};
                return d;
            }
            set
            {
                // Needs at least six values, in min/max order per axis. IsExtentSet lets callers
                // tell a read extent from the default zeros.
                IsExtentSet = true;
                XMin = value[0];
                XMax = value[1];
                YMin = value[2];
                YMax = value[3];
                ZMin = value[4];
                ZMax = value[5];
            }
        }

        /// <summary>
        /// Stays 1 unless "t" or a four-element data_shape sets it. Each slice becomes its own
        /// texture.
        /// </summary>
        [JsonProperty("t")] public int NTimeSlices = 1;
    }

    /// <summary>
    /// This class stores and prepare all data necessary to draw transform WelveNix, stored in a binary file and header, into Unity usable Texture3D and extract min/max attribute value.
    /// </summary>
    public class WelveNixGrid
    {
        /// <summary>
        /// extend Welvenix header information.
        /// </summary>
        public WelveNixGridHeader Header;

        /// <summary>
        /// Generated 1 Grid for each time slice
        /// </summary>
        public Texture3D[] Grids;
        /// <summary>
        /// Generated 1 Grid (Texture3D) for each time slice with values normalized from 0 to 1 (ease interpolation with other grid) 
        /// </summary>
        public Texture3D[] NormalizedGrids;

        /// <summary>
        /// Raw data extracted from binary file
        /// </summary>
        public float[][] RawData;
        /// <summary>
        /// Extract AttributeNames if they exists (stored in JSON part of the file)
        /// </summary>
        public List<string> GridAttrNames => Header.GridAttrNames ?? new List<string> {"Unknown"};
        /// <summary>
        /// Min attribute value of the grid
        /// </summary>
        public float DataMin = float.MaxValue;
        /// <summary>
        /// Max attribute value of the grid
        /// </summary>
        public float DataMax = float.MinValue;

        /// <summary>
        /// Constructor of LEGrid, synchronous conversion.
        /// </summary>
        /// <param name="header">json header of the associated binary file</param>
        /// <param name="bytes">content of a binary file, header excluded</param>
        public WelveNixGrid(WelveNixGridHeader header, byte[] bytes)
        {
            Header = header;

            // Order matters: both grid builders read RawData, and the normalised one also needs
            // DataMin and DataMax from this pass.
            ReadBinaryToFloatArrays(header, bytes);
            CreateGrids(header, RawData);
            CreateNormalizedGrids(header, RawData);
        }

        /// <summary>
        /// Extract all but the header from the array of bytes, and compute min and max values
        /// </summary>
        /// <param name="header">Json part of the WelveNix file associated to the bytes array</param>
        /// <param name="bytes">binary part of the WelveNix file</param>
        private void ReadBinaryToFloatArrays(WelveNixGridHeader header, byte[] bytes)
        {
            int nx = header.ShapeX;
            int ny = header.ShapeY;
            int nz = header.ShapeZ;
            int nt = header.NTimeSlices;
            if (bytes == null)
            {
                throw new ArgumentNullException(nameof(bytes));
            }
            // Computed in long so the product of three ints cannot overflow before the checks
            // below.
            long voxelCount = (long)nx * ny * nz;
            // Capping the voxel count at int.MaxValue / 4 keeps each slice's byte size within int.
            // The length check keeps the total within the array. For example, 10×10×10 with 2
            // slices needs 8000 bytes. Extra trailing bytes are ignored.
            if (nx < 0 || ny < 0 || nz < 0 || nt < 0 || voxelCount > int.MaxValue / 4 || voxelCount * 4 * nt > bytes.Length)
            {
                throw new ArgumentException($"Grid shape ({nx}, {ny}, {nz}, {nt}) does not match binary data length ({bytes.Length})", nameof(bytes));
            }
            int index = 0;
            RawData = new float[nt][];
            for (int t = 0; t < nt; t++)
            {
                // The shape check above guarantees nx*ny*nz fits in an int here.
                float[] d = new float[nx * ny * nz];
                for (int i = 0; i < nx * ny * nz; i++)
                {
                    // Each value is a 4-byte float in platform byte order. Slices are stored back
                    // to back.
                    d[i] = BitConverter.ToSingle(bytes, index + (i * 4));
                    // NaN is skipped so it cannot poison the range. If every value is NaN, or
                    // there are no voxels, DataMin stays float.MaxValue and DataMax stays
                    // float.MinValue.
                    DataMin = float.IsNaN(d[i]) ? DataMin : Math.Min(DataMin, d[i]);
                    DataMax = float.IsNaN(d[i]) ? DataMax : Math.Max(DataMax, d[i]);
                }
                index += 4 * nx * ny * nz;
                RawData[t] = d;
            }
        }

        /// <summary>
        /// Create one grid ( a texture3D) for each timeslice, form the RawData.
        /// </summary>
        /// <param name="header"></param>
        /// <param name="rawData"></param>
        private void CreateGrids(WelveNixGridHeader header, float[][] rawData)
        {
            Grids = new Texture3D[header.NTimeSlices];
            for (var i = 0; i < header.NTimeSlices; i++)
            {
                Texture3D tex3d = new Texture3D(header.ShapeX, header.ShapeY, header.ShapeZ, TextureFormat.RFloat, false);
                tex3d.wrapMode = TextureWrapMode.Clamp;
                // One float per RFloat texel, filled with x varying fastest, then y, then z. The
                // binary data must use that order.
                tex3d.SetPixelData(rawData[i], 0);
                tex3d.Apply();
                Grids[i] = tex3d;
            }
        }

        /// <summary>
        /// create one Texture3D for each time slice with normalized values from raw data based on DataMin and DataMax. NaN values are set to -1 to be ignored in shader.
        /// </summary>
        /// <param name="header"></param>
        /// <param name="rawData"></param>
        private void CreateNormalizedGrids(WelveNixGridHeader header, float[][] rawData)
        {
            int nt = header.NTimeSlices;
            this.NormalizedGrids = new Texture3D[nt];
            //normalize data from 0 to 1 based on min and max value.
            for (int t = 0; t < nt; t++)
            {
                Texture3D _normalizedGrid = new Texture3D(header.ShapeX, header.ShapeY, header.ShapeZ, TextureFormat.RFloat, false);
                _normalizedGrid.wrapMode = TextureWrapMode.Clamp;

                float[] normalizedRawData = new float[rawData[t].Length];
                for (int i = 0; i < normalizedRawData.Length; i++)
                {
                    if (float.IsNaN(rawData[t][i]))
                    {
                        // -1 lies outside 0–1, so a shader can tell missing values from real ones.
                        normalizedRawData[i] = -1;
                    }
                    else
                    {
                        // DataMin and DataMax span all time slices, so every slice shares one
                        // scale. For example, with min 10 and max 30, a value of 20 maps to 0.5.
                        // If all values are equal this is 0/0 and gives NaN.
                        normalizedRawData[i] = (rawData[t][i] - this.DataMin)/(DataMax-DataMin);
                    }
                }
            
                _normalizedGrid.SetPixelData(normalizedRawData, 0);
                _normalizedGrid.Apply();
                NormalizedGrids[t] = _normalizedGrid;
            }
        }

        /// <summary>
        /// Call each time a Grids or NormalizedGrids instance is destroyed
        /// </summary>
        public void Dispose()
        {
            // Destroy is deferred to the end of the frame. RawData is not released here.
            foreach (var item in Grids)
            {
                UnityEngine.Object.Destroy(item);
            }
            foreach (var item in NormalizedGrids)
            {
                UnityEngine.Object.Destroy(item);
            }
        }
    }

    /// <summary>
    /// This class stores and prepares all data necessary to draw streamlines, streamribbons or streamtubes with WelveNix
    /// It describes the size of the texture : data_shape  and its bounding box as a parallelogram : the texture up left corner : texture origin, and the two other corners of the parallelogram in the U and V directions.
    /// </summary>
    [Serializable]
    public class WelveNixTextureHeader
    {
        /// <summary>
        /// [20, 120, 256] for example would mean a texture with 20 vertical pixels (v direction), 120 horizontal pixels and 256 attributes per pixels (XYZ plus w for streamline).
        /// </summary>
        public int[] data_shape;

        /// <summary>
        /// parallelogram bbox up left corner position in world space.
        /// </summary>
        public float[] texture_origin;

        /// <summary>
        /// parallelogram bbox lower left corner in world space.
        /// </summary>
        public float[] texture_point_u;

        /// <summary>
        /// parallelogram bbox upper right corner in world space.
        /// </summary>
        public float[] texture_point_v;

        /// <summary>
        /// JsonUtility only fills public fields whose names match the JSON keys, which is why the
        /// fields use snake_case names and the class is Serializable.
        /// </summary>
        public static WelveNixTextureHeader CreateFromJson(string jsonString)
        {
            return JsonUtility.FromJson<WelveNixTextureHeader>(jsonString);
        }
    }

    /// <summary>
    /// This class stores and prepares all data necessary to draw streamlines, streamribbons or streamtubes with WelveNix
    /// It contains the associated Texture, its associated header information, and its position
    /// </summary>
    public class WelveNixTexture 
    { 
        public WelveNixTextureHeader Header;
        public Texture2D Texture;

        public WelveNixTexture(WelveNixTextureHeader header, byte[] bytes)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException(nameof(bytes));
            }
            // Every pixel takes 16 bytes, four 4-byte floats. For example, 20 lines × 120 points
            // needs 38400 bytes.
            if (header.data_shape == null || header.data_shape.Length < 3
                || header.data_shape[0] < 0 || header.data_shape[1] < 0 || header.data_shape[2] < 0
                || (long)header.data_shape[0] * header.data_shape[1] * 16 > bytes.Length)
            {
                throw new ArgumentException($"Texture shape does not match binary data length ({bytes.Length})", nameof(bytes));
            }
            // Width is the number of points per line and height is the number of lines.
            Texture = new Texture2D(header.data_shape[1], header.data_shape[0], TextureFormat.RGBA32, false);
            int nbLines = header.data_shape[0];
            int nbPoints = header.data_shape[1];
            float[,,] pixels = new float[header.data_shape[0], header.data_shape[1], 4];
            
            // BlockCopy fills the float array in row-major order, line by line and point by point,
            // and copies only the bytes the check above guaranteed.
            Buffer.BlockCopy(bytes, 0, pixels, 0, nbLines * nbPoints * 16);
            
            for (int i = 0; i < nbLines; i++)
            {
                for (int j = 0; j < nbPoints; j++)
                {
                    // Texture rows start at the bottom, so line 0 goes to the top row. With 20
                    // lines, line 0 lands on y 19. Dividing by 255 maps 0–255 inputs to 0–1, and
                    // RGBA32 then stores each channel in 8 bits.
                    Texture.SetPixel(j, nbLines - 1 - i, new UnityEngine.Color(pixels[i,j,0]/255, pixels[i,j,1]/255,  pixels[i,j,2]/255, pixels[i,j,3]/255));
                }
            }
        }
    }
}
