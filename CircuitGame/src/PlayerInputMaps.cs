/*
 * Holds the input bindings for four player slots and the table that routes each logical player
 * slot to a physical input index. Initialize builds fixed gamepad bindings and per-slot keyboard
 * defaults, then copies the defaults into the live keyboardMap, so ClearKeyboardMappings and later
 * edits leave the defaults intact for ResetKeyboardMapping to restore. PlayerIndexMap starts as
 * the identity and is changed by the map, swap, reset and insert methods. The map, swap and
 * single-reset methods also keep the InputState singleton's controllerTypes and DirectInput state
 * arrays in step with the same slot, while InsertPlayerIndexMapping touches only PlayerIndexMap.
 * All of this state is static and shared by every caller.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using SlimDX.DirectInput;
using Microsoft.Xna.Framework;

namespace CircuitGame
{
    public static class PlayerInputMaps
    {
        /// <summary>
        /// Bindings per slot, with list index 0 to 3 as the player slot; ResetKeyboardMapping reads
        /// it as the source to copy from.
        /// </summary>
        public static List<Dictionary<PlayerActions, Keys>> keyboardMapDefault = new List<Dictionary<PlayerActions, Keys>>();
        /// <summary>
        /// Live keyboard bindings, one dictionary per slot. It is rebuilt from the defaults as
        /// separate dictionaries, so changing an entry here does not change keyboardMapDefault.
        /// </summary>
        public static List<Dictionary<PlayerActions, Keys>> keyboardMap = new List<Dictionary<PlayerActions, Keys>>();
        /// <summary>
        /// Keyed by action, so one button can serve several actions; for example, X drives both
        /// Sticky2 and Skip. No direction actions are bound here.
        /// </summary>
        public static List<Dictionary<PlayerActions, Buttons>> gamepadMap = new List<Dictionary<PlayerActions, Buttons>>();
        
        /// <summary>
        /// Indexed by logical slot (PlayerIndex cast to int). Each entry holds the input index that
        /// slot reads from, and every entry is PlayerIndex.One until ResetPlayerMappings fills in
        /// the identity.
        /// </summary>
        public static PlayerIndex[] PlayerIndexMap = new PlayerIndex[4];
        
        public static void Initialize()
        {
            //make the keyboard map
            keyboardMap.Clear();
            gamepadMap.Clear();
            // Adds four empty dictionaries per list so the indexed Add calls below have slots 0 to
            // 3 to fill. The keyboardMap ones are replaced when ResetKeyboardMapping clears and
            // rebuilds that list.
            for(int i=0;i<4;i++)
            {
                keyboardMapDefault.Add(new Dictionary<PlayerActions, Keys>());
                keyboardMap.Add(new Dictionary<PlayerActions, Keys>());
                gamepadMap.Add(new Dictionary<PlayerActions, Buttons>());
            }

            //define default mappings
            ResetPlayerMappings();
            // Dictionary.Add throws on a repeated key, so each action appears once per slot. All
            // four gamepad slots receive identical bindings.
            gamepadMap[0].Add(PlayerActions.Confirm, Buttons.A);
            gamepadMap[0].Add(PlayerActions.Cancel, Buttons.B);
            gamepadMap[0].Add(PlayerActions.Sticky, Buttons.RightTrigger);
            gamepadMap[0].Add(PlayerActions.Sticky2, Buttons.X);
            gamepadMap[0].Add(PlayerActions.Skip, Buttons.X);
            gamepadMap[0].Add(PlayerActions.Grind, Buttons.A);
            gamepadMap[0].Add(PlayerActions.Pause, Buttons.Start);
            gamepadMap[0].Add(PlayerActions.Back, Buttons.Back);
            gamepadMap[1].Add(PlayerActions.Confirm, Buttons.A);
            gamepadMap[1].Add(PlayerActions.Cancel, Buttons.B);
            gamepadMap[1].Add(PlayerActions.Sticky, Buttons.RightTrigger);
            gamepadMap[1].Add(PlayerActions.Sticky2, Buttons.X);
            gamepadMap[1].Add(PlayerActions.Skip, Buttons.X);
            gamepadMap[1].Add(PlayerActions.Grind, Buttons.A);
            gamepadMap[1].Add(PlayerActions.Pause, Buttons.Start);
            gamepadMap[1].Add(PlayerActions.Back, Buttons.Back);
            gamepadMap[2].Add(PlayerActions.Confirm, Buttons.A);
            gamepadMap[2].Add(PlayerActions.Cancel, Buttons.B);
            gamepadMap[2].Add(PlayerActions.Sticky, Buttons.RightTrigger);
            gamepadMap[2].Add(PlayerActions.Sticky2, Buttons.X);
            gamepadMap[2].Add(PlayerActions.Skip, Buttons.X);
            gamepadMap[2].Add(PlayerActions.Grind, Buttons.A);
            gamepadMap[2].Add(PlayerActions.Pause, Buttons.Start);
            gamepadMap[2].Add(PlayerActions.Back, Buttons.Back);
            gamepadMap[3].Add(PlayerActions.Confirm, Buttons.A);
            gamepadMap[3].Add(PlayerActions.Cancel, Buttons.B);
            gamepadMap[3].Add(PlayerActions.Sticky, Buttons.RightTrigger);
            gamepadMap[3].Add(PlayerActions.Sticky2, Buttons.X);
            gamepadMap[3].Add(PlayerActions.Skip, Buttons.X);
            gamepadMap[3].Add(PlayerActions.Grind, Buttons.A);
            gamepadMap[3].Add(PlayerActions.Pause, Buttons.Start);
            gamepadMap[3].Add(PlayerActions.Back, Buttons.Back);
            
            // Slot 0 uses the arrow keys, slot 1 WASD and slot 2 the numeric keypad. Slot 3 leaves
            // everything except Skip and Back as Keys.None, which marks an action with no key of
            // its own.
            keyboardMapDefault[0].Add(PlayerActions.Up, Keys.Up);
            keyboardMapDefault[0].Add(PlayerActions.Down, Keys.Down);
            keyboardMapDefault[0].Add(PlayerActions.Down2, Keys.Down);
            keyboardMapDefault[0].Add(PlayerActions.Left, Keys.Left);
            keyboardMapDefault[0].Add(PlayerActions.Right, Keys.Right);
            keyboardMapDefault[0].Add(PlayerActions.Confirm, Keys.Enter);
            keyboardMapDefault[0].Add(PlayerActions.Cancel, Keys.Escape);
            keyboardMapDefault[0].Add(PlayerActions.Sticky, Keys.RightShift);
            keyboardMapDefault[0].Add(PlayerActions.Sticky2, Keys.RightAlt);
            keyboardMapDefault[0].Add(PlayerActions.Skip, Keys.X);
            keyboardMapDefault[0].Add(PlayerActions.Grind, Keys.RightControl);
            keyboardMapDefault[0].Add(PlayerActions.Grind2, Keys.Space);
            keyboardMapDefault[0].Add(PlayerActions.Pause, Keys.P);
            keyboardMapDefault[0].Add(PlayerActions.Back, Keys.Back);
            keyboardMapDefault[1].Add(PlayerActions.Up, Keys.W);
            keyboardMapDefault[1].Add(PlayerActions.Down, Keys.S);
            keyboardMapDefault[1].Add(PlayerActions.Down2, Keys.S);
            keyboardMapDefault[1].Add(PlayerActions.Left, Keys.A);
            keyboardMapDefault[1].Add(PlayerActions.Right, Keys.D);
            keyboardMapDefault[1].Add(PlayerActions.Confirm, Keys.F);
            keyboardMapDefault[1].Add(PlayerActions.Cancel, Keys.Escape);
            keyboardMapDefault[1].Add(PlayerActions.Sticky, Keys.LeftShift);
            keyboardMapDefault[1].Add(PlayerActions.Sticky2, Keys.LeftAlt);
            keyboardMapDefault[1].Add(PlayerActions.Skip, Keys.X);
            keyboardMapDefault[1].Add(PlayerActions.Grind, Keys.LeftControl);
            keyboardMapDefault[1].Add(PlayerActions.Grind2, Keys.None);
            keyboardMapDefault[1].Add(PlayerActions.Pause, Keys.P);
            keyboardMapDefault[1].Add(PlayerActions.Back, Keys.Back);
            keyboardMapDefault[2].Add(PlayerActions.Up, Keys.NumPad8);
            keyboardMapDefault[2].Add(PlayerActions.Down, Keys.NumPad2);
            keyboardMapDefault[2].Add(PlayerActions.Down2, Keys.NumPad5);
            keyboardMapDefault[2].Add(PlayerActions.Left, Keys.NumPad4);
            keyboardMapDefault[2].Add(PlayerActions.Right, Keys.NumPad6);
            keyboardMapDefault[2].Add(PlayerActions.Confirm, Keys.None);
            keyboardMapDefault[2].Add(PlayerActions.Cancel, Keys.None);
            keyboardMapDefault[2].Add(PlayerActions.Sticky, Keys.Subtract);
            keyboardMapDefault[2].Add(PlayerActions.Sticky2, Keys.NumPad0);
            keyboardMapDefault[2].Add(PlayerActions.Skip, Keys.X);
            keyboardMapDefault[2].Add(PlayerActions.Grind, Keys.Add);
            keyboardMapDefault[2].Add(PlayerActions.Grind2, Keys.Decimal);
            keyboardMapDefault[2].Add(PlayerActions.Pause, Keys.None);
            keyboardMapDefault[2].Add(PlayerActions.Back, Keys.Back);
            keyboardMapDefault[3].Add(PlayerActions.Up, Keys.None);
            keyboardMapDefault[3].Add(PlayerActions.Down, Keys.None);
            keyboardMapDefault[3].Add(PlayerActions.Down2, Keys.None);
            keyboardMapDefault[3].Add(PlayerActions.Left, Keys.None);
            keyboardMapDefault[3].Add(PlayerActions.Right, Keys.None);
            keyboardMapDefault[3].Add(PlayerActions.Confirm, Keys.None);
            keyboardMapDefault[3].Add(PlayerActions.Cancel, Keys.None);
            keyboardMapDefault[3].Add(PlayerActions.Sticky, Keys.None);
            keyboardMapDefault[3].Add(PlayerActions.Sticky2, Keys.None);
            keyboardMapDefault[3].Add(PlayerActions.Skip, Keys.X);
            keyboardMapDefault[3].Add(PlayerActions.Grind, Keys.None);
            keyboardMapDefault[3].Add(PlayerActions.Grind2, Keys.None);
            keyboardMapDefault[3].Add(PlayerActions.Pause, Keys.None);
            keyboardMapDefault[3].Add(PlayerActions.Back, Keys.Back);
            
            // Must come after the default Adds, because it copies whatever the default
            // dictionaries hold at the time of the call.
            ResetKeyboardMapping();
        }

        public static void ResetKeyboardMapping()
        {
            // Clearing first discards the dictionaries from any earlier call, so the list ends
            // with exactly one copy per default slot.
            keyboardMap.Clear();
            foreach(Dictionary<PlayerActions, Keys> b in keyboardMapDefault)
            {
                // Re-adds each pair into a fresh dictionary, which gives the live map its own
                // dictionary objects; editing keyboardMap[i] later leaves keyboardMapDefault[i]
                // unchanged.
                Dictionary<PlayerActions,Keys>.Enumerator d = b.GetEnumerator();
                Dictionary<PlayerActions,Keys> c = new Dictionary<PlayerActions,Keys>();
                while(d.MoveNext())
                    c.Add(d.Current.Key,d.Current.Value);
                keyboardMap.Add(c);
            }
        }

        //dumbest hack ever added to the game. sets keyboard mappings to dummy keys that do not exist
        public static void ClearKeyboardMappings()
        {
            // Needs at least four slots in keyboardMap, as after Initialize; a missing slot throws
            // ArgumentOutOfRangeException. The indexer setter overwrites an action or adds it if
            // absent, so a non-empty slot ends with all fourteen actions on Keys.None. An empty
            // slot is left untouched, because the inner loop runs Count times.
            for (int i = 0; i < 4; i++)
            {
                int length = keyboardMap[i].Count;
                for (int q = 0; q < length; q++)
                {
                    keyboardMap[i][PlayerActions.Up] = Keys.None;
                    keyboardMap[i][PlayerActions.Down] = Keys.None;
                    keyboardMap[i][PlayerActions.Down2] = Keys.None;
                    keyboardMap[i][PlayerActions.Left] = Keys.None;
                    keyboardMap[i][PlayerActions.Right] = Keys.None;
                    keyboardMap[i][PlayerActions.Confirm] = Keys.None;
                    keyboardMap[i][PlayerActions.Cancel] = Keys.None;
                    keyboardMap[i][PlayerActions.Sticky] = Keys.None;
                    keyboardMap[i][PlayerActions.Sticky2] = Keys.None;
                    keyboardMap[i][PlayerActions.Skip] = Keys.None;
                    keyboardMap[i][PlayerActions.Grind] = Keys.None;
                    keyboardMap[i][PlayerActions.Grind2] = Keys.None;
                    keyboardMap[i][PlayerActions.Pause] = Keys.None;
                    keyboardMap[i][PlayerActions.Back] = Keys.None;
                }
            }
        }

        /// <summary>
        /// A null index passes through unchanged. Example: after SwapPlayerMapping(One, Two) on the
        /// identity map, GetMappedIndex(One) returns Two.
        /// </summary>
        public static PlayerIndex? GetMappedIndex(PlayerIndex? playerIndex)
        {
            if (playerIndex == null)
            {
                return null;
            }
            else
            {
                return PlayerIndexMap[(int)playerIndex.Value];
            }
        }

        /// <summary>
        /// Points one slot at another input index and gives it that index's default controller type
        /// and its current DirectInput state. Only the originalPlayerIndex entries change, so two
        /// slots can end up reading the same input index.
        /// </summary>
        public static void MapPlayerIndexToInputIndex(PlayerIndex originalPlayerIndex, PlayerIndex mappedPlayerIndex)
        {
            PlayerIndexMap[(int)originalPlayerIndex] = mappedPlayerIndex;
            InputState.GetInstance().controllerTypes[(int)originalPlayerIndex] = InputState.GetInstance().controllerTypesDefault[(int)mappedPlayerIndex];
            InputState.GetInstance().DIManager.CurrentDirectInputStates[(int)originalPlayerIndex] = InputState.GetInstance().DIManager.CurrentDirectInputStates[(int)mappedPlayerIndex];
        }

        public static void ResetSinglePlayerMapping(PlayerIndex playerIndexToReset)
        {
            // Undoes a remap for one slot by restoring the identity entry plus the default
            // controller type and default DirectInput state of that same index.
            // MapPlayerIndexToInputIndex, by contrast, takes the current state.
            PlayerIndexMap[(int)playerIndexToReset] = playerIndexToReset;
            InputState.GetInstance().controllerTypes[(int)playerIndexToReset] = InputState.GetInstance().controllerTypesDefault[(int)playerIndexToReset];
            InputState.GetInstance().DIManager.CurrentDirectInputStates[(int)playerIndexToReset] = InputState.GetInstance().DIManager.CurrentDirectInputStatesDefault[(int)playerIndexToReset];
        }
        /// <summary>
        /// Exchanges the index, controller type and DirectInput state of two slots together, so
        /// each slot keeps a matching set of three. For example, swapping One and Three on the
        /// identity map gives [Three, Two, One, Four]. Passing the same slot twice leaves
        /// everything as it was.
        /// </summary>
        public static void SwapPlayerMapping(PlayerIndex playerIndexA, PlayerIndex playerIndexB)
        {
            //temp swap variable
            PlayerIndex temp1 = PlayerIndexMap[(int)playerIndexA];
            ControllerTypeEnum temp2 = InputState.GetInstance().controllerTypes[(int)playerIndexA];
            DirectInputState temp3 = InputState.GetInstance().DIManager.CurrentDirectInputStates[(int)playerIndexA];

            PlayerIndexMap[(int)playerIndexA] = PlayerIndexMap[(int)playerIndexB];
            InputState.GetInstance().controllerTypes[(int)playerIndexA] = InputState.GetInstance().controllerTypes[(int)playerIndexB];
            InputState.GetInstance().DIManager.CurrentDirectInputStates[(int)playerIndexA] = InputState.GetInstance().DIManager.CurrentDirectInputStates[(int)playerIndexB];

            PlayerIndexMap[(int)playerIndexB] = temp1;
            InputState.GetInstance().controllerTypes[(int)playerIndexB] = temp2;
            InputState.GetInstance().DIManager.CurrentDirectInputStates[(int)playerIndexB] = temp3; 
        }

        public static void ResetPlayerMappings()
        {
            // Restores the identity map for all four slots. The null check below lets this run
            // when GetInstance returns null, in which case only PlayerIndexMap is reset.
            PlayerIndexMap[0] = PlayerIndex.One;
            PlayerIndexMap[1] = PlayerIndex.Two;
            PlayerIndexMap[2] = PlayerIndex.Three;
            PlayerIndexMap[3] = PlayerIndex.Four;

            if (InputState.GetInstance() != null)
            {
                InputState.GetInstance().ResetInputTypes();
            }
        }

        /// <summary>
        /// Puts mappedPlayerIndex at position insertAtIndex, shifts the entries between the two
        /// positions up one place and drops the entry that sat at position mappedPlayerIndex.
        /// Example from the identity map with insertAtIndex One and mappedPlayerIndex Three: from
        /// is 0 and to is 2; map[2] takes Two, map[1] takes One, then map[0] becomes Three, giving
        /// [Three, One, Two, Four]. Controller types and DirectInput states are not moved.
        /// </summary>
        public static void InsertPlayerIndexMapping(PlayerIndex insertAtIndex, PlayerIndex mappedPlayerIndex)
        {
            //base cases
            if (insertAtIndex == mappedPlayerIndex)
            {
                // Equal indices need no shift, so the entry simply gets its own index.
                PlayerIndexMap[(int)insertAtIndex] = mappedPlayerIndex;
                return;
            }

            int from = (int)insertAtIndex;
            int to = (int)mappedPlayerIndex;

            // Runs only when to is above from. When mappedPlayerIndex is lower than insertAtIndex,
            // nothing shifts and only the entry at insertAtIndex is overwritten.
            for (int i = to; i > from; i--)
            {
                // Walking downward from to copies each entry before its source position is
                // overwritten.
                PlayerIndexMap[i] = PlayerIndexMap[i - 1];
            }

            PlayerIndexMap[(int)insertAtIndex] = mappedPlayerIndex;
        }
    }
}
