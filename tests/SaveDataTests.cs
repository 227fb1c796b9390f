/*
 * The test runs the game's save steps on the storage API against a fresh temporary folder: pick a
 * device, open the container, make the directory, create, write, read back and delete a slot file.
 * Opening the container is chained inside the selector's callback. The state object passed to the
 * selector is forwarded to the open call. `StorageDevice.RootPath` is static, so it is pointed at
 * the temporary folder and restored in `finally`, and the folder is removed even when an assertion
 * fails.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace CircuitGame.Tests
{
    public class SaveDataTests
    {
        // The calls StoredData makes: select a device and open "CircuitGameData" (passing the
        // state on), create "PlayerData\UserSlot0.xml", write it, read it back, delete it.
        [Fact]
        public void StorageContainerWritesReadsAndDeletesASlotFileTheWayStoredDataDoes()
        {
            // The `"N"` format gives the Guid as 32 hex digits with no hyphens, so each run gets
            // its own folder name.
            string root = Path.Combine(Path.GetTempPath(), "CircuitGameStorageTest" + Guid.NewGuid().ToString("N"));
            string gameRoot = StorageDevice.RootPath;
            StorageDevice.RootPath = root;
            try
            {
                StorageContainer container = null;
                object passedState = null;
                StorageDevice.BeginShowSelector(selected =>
                {
                    StorageDevice device = StorageDevice.EndShowSelector(selected);
                    device.BeginOpenContainer("CircuitGameData", opened =>
                    {
                        container = device.EndOpenContainer(opened);
                        passedState = opened.AsyncState;
                    }, selected.AsyncState);
                }, true);
                Assert.Equal(true, passedState);

                string fileName = "PlayerData" + @"\" + "UserSlot0.xml";
                Assert.False(container.DirectoryExists("PlayerData"));
                container.CreateDirectory("PlayerData");
                Assert.False(container.FileExists(fileName));
                // `CreateFile` returns an open stream. Closing it at once lets the later
                // `OpenFile` calls open the same file.
                container.CreateFile(fileName).Close();
                Assert.True(container.FileExists(fileName));

                byte[] data = { 1, 2, 3, 250 };
                // `FileMode.Create` overwrites the empty file just created, so the file holds
                // exactly these four bytes.
                using (Stream stream = container.OpenFile(fileName, FileMode.Create))
                {
                    stream.Write(data, 0, data.Length);
                }
                Assert.Equal(data, File.ReadAllBytes(Path.Combine(root, "CircuitGameData", "PlayerData", "UserSlot0.xml")));
                using (Stream stream = container.OpenFile(fileName, FileMode.Open))
                {
                    // The buffer is sized from the stream's length, and one `Read` call is
                    // expected to fill it.
                    byte[] read = new byte[stream.Length];
                    stream.Read(read, 0, read.Length);
                    Assert.Equal(data, read);
                }

                container.DeleteFile(fileName);
                Assert.False(container.FileExists(fileName));
            }
            finally
            {
                StorageDevice.RootPath = gameRoot;
                if (Directory.Exists(root))
                {
                    Directory.Delete(root, true);
                }
            }
        }
    }
}
