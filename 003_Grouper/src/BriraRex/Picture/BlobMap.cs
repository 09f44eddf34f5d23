using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections;


namespace BriraRex.Picture
{
    /// <summary>
    /// Container for an image represented by BlobMap
    /// </summary>
    public partial class BlobMap
    {
        // Stores a value for every pixel, the value of which represents the blob the pixel 
        // belongs to.  So if the pixel at x,y is part of Blob 1, its value will be 1.  Pixels
        // with no blob membership will be -1  
        protected int[] map;

        // bitmap dimensions
        protected int width;
        protected int height;

        // order from largest island to smallest
        protected ArrayList islands;

        private bool[] visited;
        private Stack colorIslandStack = new Stack();
        private Stack FindNeighborsStack = new Stack();

        /// <summary>
        /// Access the internal map of blob flags
        /// </summary>
        public int[] Map
        {
            get{return map;}
        }
        /// <summary>
        /// Width of the blob map
        /// </summary>
        public int Width
        {
            get{ return width; }
        }
        /// <summary>
        /// Height of the blob map
        /// </summary>
        public int Height
        {
            get{ return height; }
        }
        /// <summary>
        /// An ArrayList of the blob islands in this map, ordered from largest to smallest (in pixel count)
        /// </summary>
        public ArrayList Islands
        {
            get{ return islands; }
        }

        /// <summary>
        /// Generate a BlobMap from the provided image
        /// </summary>
        /// <param name="b">Black and white bitmap containing surface definition; every non-black pixel belongs to some island.</param>
        public BlobMap(Bitmap b)
        {
            // Pixels are read one at a time with GetPixel, so a constructor pass costs one call
            // per pixel plus one per pixel visited by the flood fills.
            width = b.Width;
            height = b.Height;
            map = new int[width * height];
            
            // init map w/ -1's
            for(int i = 0; i < width * height; i++)
            {
                map[i] = -1;
            }

            // find the blobs in the given bitmap
            islands = new ArrayList();
            for(int y = 0; y < height; y++)
            {
                for(int x = 0; x < width; x++)
                {
                    // A pixel already claimed by an earlier island is skipped, so each foreground
                    // pixel starts at most one island.
                    if(map[y * width + x] == -1)
                    {
                        Color Clr = b.GetPixel(x,y);
                        // Only pure black (R+G+B == 0) counts as background; any nonzero channel
                        // is foreground, and alpha is ignored.
                        if((Clr.R + Clr.G + Clr.B) > 0)
                        {
                            // The third argument is islands.Count before the Add, so it rises by
                            // one per island in top-to-bottom, left-to-right discovery order.
                            islands.Add(CreateIsland(x,y,islands.Count, b));
                        }
                    }
                }
            }

            // sort the islands in order of decreasing pixel count
            islands.Sort(null);

            // The sort reorders the list but not map, so a list position is not an island's index.
            // The fills below always use island.index. visited exists only after this line, so
            // ResetVisited and ColorIsland need a fully built map.
            visited = new bool[width * height];
        }

        /// <summary>
        /// All blobs and edges need to access the visited array to know whether or not we have been here.
        /// Do not access this if you are unsure what you are doing.
        /// </summary>
        protected void ResetVisited()
        {
            // Each public coloring method clears visited once at its start. Islands have distinct
            // indices, so pixels marked for one island never block another within the same pass.
            for(int i = 0; i < width * height; i++)
            {
                visited[i] = false;
            }
        }

        /// <summary>
        /// Swaps the colors in the given image (black -> white and non-black -> black).  Useful for Edge detector images
        /// since they are black lines on white fields...
        /// </summary>
        public static void InvertImage(Bitmap b)
        {
            for(int y = 0; y < b.Height; y++)
            {
                for(int x = 0; x < b.Width; x++)
                {
                    Color c = b.GetPixel(x,y);
                    if((c.R + c.G + c.B) == 0)
                    {
                        // black, make white
                        b.SetPixel(x,y, Color.FromArgb(255,255,255,255));
                    }
                    else
                    {
                        // non-black, make black
                        b.SetPixel(x,y,Color.FromArgb(255,0,0,0));
                    }
                }
            }
        }

        /// <summary>
        /// Fill in all 'holes' (non-edge connected islands) using black.  This only affects the given
        /// image, not the BlobMap itself.
        /// </summary>
        public void FillHoles(Bitmap b)
        {
            // Islands that never touch the border get the background color. A BlobMap rebuilt from
            // b would not see them, but this map still holds their indices.
            ResetVisited();
            foreach(BlobIsland island in islands)
            {
                if(island.edgeConnected == false)
                {
                    // Clearing drops any points left over from an earlier fill before this
                    // island's seed is pushed.
                    colorIslandStack.Clear();
                    colorIslandStack.Push(island.seedLocation);
                    ColorIsland(island.index, Color.FromArgb(255,0,0,0), b);
                }
            }
        }
        
        /// <summary>
        /// Blacks out all of the islands in the image EXCEPT the largest island.  
        /// Filling holes alone isn't complete...  the bitmap can still contain non-filled, partial islands.  This
        /// function ensures that only one island remains in the image.
        /// </summary>
        public void RemoveIslands(Bitmap b) 
        {
            // With zero or one island there is nothing to black out.
            if(islands.Count <= 1)
            {
                // there's really nothing to remove...
                return;
            }

            ResetVisited();
            // don't remove the first island...
            while(islands.Count > 1)
            {
                // The list is sorted largest-first, so taking from the tail removes the smallest
                // island each time and leaves islands[0]. Between equal pixel counts, the sort
                // does not fix which island survives. The removed islands leave the list for good,
                // but map keeps their indices.
                BlobIsland removed = islands[islands.Count - 1] as BlobIsland;
                islands.RemoveAt(islands.Count - 1);

                colorIslandStack.Clear();
                colorIslandStack.Push(removed.seedLocation);
                ColorIsland(removed.index, Color.FromArgb(255,0,0,0),b);
            }
        }

        /// <summary>
        /// Assign colors from a fixed palette to each island... so you can see once they're separated
        /// </summary>
        public void ColorIslands(Bitmap b)
        {
            Color[] colors = {   Color.FromKnownColor(KnownColor.Red),
                                 Color.FromKnownColor(KnownColor.Green),
                                 Color.FromKnownColor(KnownColor.Blue),
                                 Color.FromKnownColor(KnownColor.Cyan),
                                 Color.FromKnownColor(KnownColor.Yellow),
                                 Color.FromKnownColor(KnownColor.Magenta),
                                 Color.FromKnownColor(KnownColor.Orange),
                                 Color.FromKnownColor(KnownColor.Lavender),
                                 Color.FromKnownColor(KnownColor.LimeGreen),
                                 Color.FromKnownColor(KnownColor.HotPink),
                                 Color.FromKnownColor(KnownColor.SkyBlue)
                             };
            
            int colorIndex = 0;
            ResetVisited();
            foreach(BlobIsland island in islands)
            {
                colorIslandStack.Clear();
                colorIslandStack.Push(island.seedLocation);
                // The palette has 11 entries, so the 12th island reuses red.
                ColorIsland(island.index, colors[colorIndex++], b);
                if(colorIndex >= colors.Length)
                {
                    colorIndex = 0;
                }
            }
        }

        /// <summary>
        /// A stack based method to color the island with the given index, starting from the points
        /// on colorIslandStack.  This does NOT affect the BlobMap object's map, it only affects
        /// the provided image. 
        /// </summary>
        protected void ColorIsland(int index, Color c, Bitmap b) 
        {
            while(colorIslandStack.Count > 0) 
            {
                // skip points outside the map
                Point p = (Point)colorIslandStack.Pop();
                int x = p.X; int y = p.Y;
                // Neighbours of border pixels are pushed without checks, so out-of-range points
                // are filtered here before any array index.
                if(x < 0) {continue;}
                if(y < 0) {continue;}
                if(x >= width) {continue;}
                if(y >= height) {continue;}
                
                // if we haven't been here, and it's part of the indexed island...
                if(!visited[y * width + x] && map[y * width + x] == index) 
                {
                    visited[y * width + x] = true;
                    b.SetPixel(x,y, c);
                    
                    // progress through the four neighboring pixels.
                    colorIslandStack.Push(new Point(x,y-1));
                    colorIslandStack.Push(new Point(x-1,y));
                    colorIslandStack.Push(new Point(x+1,y));
                    colorIslandStack.Push(new Point(x,y+1));
                }
            }

        } // end ColorIsland

        /// <summary>
        /// Evaluate 4-connectivity pixels as being inside some island, starting from the points on
        /// FindNeighborsStack.  Marks them and counts them in the island's pixel count.
        /// </summary>
        protected void FindNeighbors(Bitmap b, BlobIsland island) 
        {
            // An explicit stack stands in for recursion, so large regions cannot overflow the call
            // stack. It can hold up to about four points per accepted pixel.
            while(FindNeighborsStack.Count > 0)
            {
                // pop the point on the top of the stack.
                // skip points outside the map
                Point p = (Point)FindNeighborsStack.Pop();
                if(p.X < 0) {continue;}
                if(p.Y < 0) {continue;}
                if(p.X >= width) {continue;}
                if(p.Y >= height) {continue;}
                
                // map still at -1 is the visited test here. Writing the index before pushing
                // neighbours keeps a pixel from being counted twice.
                if(map[p.Y * width + p.X] == -1) 
                {
                    Color Clr = b.GetPixel(p.X, p.Y);
                    // if the pixel is not "black" (0), then it's part of the island...
                    if((Clr.R + Clr.G + Clr.B) > 0) 
                    {
                        // this discovered pixel is part of this island
                        map[p.Y * width + p.X] = island.index;
                        island.pixelCount++;
                        // Any island pixel on the outer row or column marks the whole island as
                        // edge-connected, which is what keeps FillHoles from filling it.
                        if(p.X == 0 || p.Y == 0 || p.X == width -1 || p.Y == height -1)
                        {
                            island.edgeConnected = true;                            
                        }

                        // push the four connectivity points on the top of the stack
                        FindNeighborsStack.Push(new Point(p.X, p.Y - 1));
                        FindNeighborsStack.Push(new Point(p.X - 1, p.Y));
                        FindNeighborsStack.Push(new Point(p.X + 1, p.Y));
                        FindNeighborsStack.Push(new Point(p.X, p.Y + 1));
                    }                    
                }
            }
        } // end FindNeighbors

    } // end BlobMap class

} // end namespace
