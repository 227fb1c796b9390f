using System;
using System.Collections.Generic;


namespace CircuitGame
{
    /// <summary>
    /// Set of joined local player indexes, with the lowest index treated as the controlling player.
    /// </summary>
    public class Players
     {
        
         List<byte> playerIndexes = new List<byte>();  //this shouldn't have too many entries
         /// <summary>
         /// Sorting is deferred until a read, so repeated adds and removes cost no sort each time.
         /// </summary>
         private bool playersModified = false;  //make sure we keep playerIndexes sorted when neccesary

         public int Count { get { return playerIndexes.Count; } }

         /// <summary>
         /// Duplicates are ignored, so each index appears at most once.
         /// </summary>
         public void AddPlayer(byte index)
         {
             if (!playerIndexes.Contains(index))
             { 
                playerIndexes.Add(index);
                playersModified = true;
             }
         }


         /// <summary>
         /// Removing an absent index is a no-op and leaves the sorted flag alone.
         /// </summary>
         public void RemovePlayer(byte index)
         {
             if (playerIndexes.Contains(index))
             {
                 playerIndexes.Remove(index);
                 playersModified = true;
             }
         }

         public byte GetControllingPlayer()
         {
             if (playerIndexes.Count < 1)
                 throw new ArgumentOutOfRangeException("Can't call this method on empty list");

             // Ascending sort puts the lowest index first, which is what makes element 0 the
             // controlling player.
             if (playersModified)
             {
                 playerIndexes.Sort();
                 playersModified = false;
             }

             return playerIndexes[0];
         }

         //caller beware, there needs to be at least one player or this throws
         //the list is sorted by player index, meaning the first entry IS the current controlling player
         public List<byte> GetPlayers()
         {
             if (playerIndexes.Count < 1)
                 throw new ArgumentOutOfRangeException("Can't call this method on empty list");

             if (playersModified)
             {
                 playerIndexes.Sort();
                 playersModified = false;
             }
             
             List<byte> retval = new List<byte>(playerIndexes); //return a copy of it so that people can't mod it inadvertently
             return retval;
         }

         /// <summary>
         /// Leaves playersModified as is; an empty list needs no sort, and the next add sets it
         /// again.
         /// </summary>
         public void Clear()
         {
             playerIndexes.Clear();
         }
     }
}
