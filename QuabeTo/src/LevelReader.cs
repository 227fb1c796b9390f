using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Content;

namespace QuabeTo
{
    /// <summary>
    /// Reads the puzzle level table for Content.Load&lt;List&lt;Level&gt;&gt;("levels/pL1"). The .xnb holds
    /// only the name of the tab-separated level file beside it, and InitializeFromFile parses that file.
    /// </summary>
    public class LevelReader : ContentTypeReader<List<Level>>
    {
        protected override List<Level> Read(ContentReader input, List<Level> existingInstance)
        {
            List<Level> levels = new List<Level>();
            string folder = Path.Combine(AppContext.BaseDirectory, input.ContentManager.RootDirectory, Path.GetDirectoryName(input.AssetName));
            Level.InitializeFromFile(levels, Path.Combine(folder, input.ReadString()));
            return levels;
        }
    }
}
