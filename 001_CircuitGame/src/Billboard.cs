using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using CircuitGame.GameScreens;
using CircuitGame.GameScreens.BillboardScreens;
using CircuitGame.HelperRoutines;
using BillboardTerminals = CircuitGame.GameScreens.BillboardScreens.RoleEntryTerminals;
using CircuitGame.OtherScreens.RoleEntryTerminals;
using MessageDisplayWriters = CircuitGame.HelperRoutines.MessageDisplayWriters;
using Microsoft.Xna.Framework.Media;
using CircuitGame.GameStateData;
using CircuitGame.GameStateData.DataTypes;
using CircuitGame.StorySequence.Conversation;
using CircuitGame.StorySequence;
using CircuitGame.GameStateData.DataTypes.SpriteRanges;
using CircuitGame.Audio;
using CircuitGame.GameScreens.BillboardScreens.Transitions;
using CircuitGame.CGInput.Handlers;
#region needed books
using CircuitGame.Books.MovieScriptBook;
using CircuitGame.HelperRoutines.ByteStream;
using CircuitGame.GameStateData.DataTypes.SoundEffects;
using CircuitGame.GameScreens.BillboardScreens.Nodes;
using CircuitGame.GameScreens.BillboardScreens.Furnishing;
using CircuitGame.GameScreens.BillboardScreens.Panel;
using CircuitGame.HelperRoutines.AttachmentRoutines.Scripting;
#endregion

namespace CircuitGame
{
}
