/*
 * Stores a graph component's color and a fading flag. The color can be read or set as a whole or
 * one channel at a time. GetBytes and SetValues turn this state into a 5-byte record and back in
 * the same order: R, G, B, A, then the flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonGraphicRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;

namespace CircuitGame
{
    [Serializable()]
    public class GraphComponentCore : IGraphComponent
    {
        #region Private Variables

        /// <summary>
        /// The three-channel Color constructor sets alpha to 255.
        /// </summary>
        private Color _color = new Color((int)39, (int)104, (int)161);
        private bool _fadingColor = false;

        #endregion

        #region Public Properties

        public Color color
        {
            get { return _color; }
            set { _color = value; }
        }

        public bool fadingColor
        {
            get
            {
                return _fadingColor;
            }
            set
            {
                _fadingColor = value;
            }
        }

        public byte colorR
        {
            get
            {
                return (this._color.R);
            }
            set
            {
                // This edits the backing field in place. Color is a struct, so setting a channel
                // through the color property would only change a copy.
                this._color.R = value;
            }
        }

        public byte colorG
        {
            get
            {
                return (this._color.G);
            }
            set
            {
                this._color.G = value;
            }
        }

        public byte colorB
        {
            get
            {
                return (color.B);
            }
            set
            {
                _color.B = value;
            }
        }

        public byte colorA
        {
            get
            {
                return (_color.A);
            }
            set
            {
                _color.A = value;
            }
        }

        #endregion

        #region Serialization Routines

        public byte[] GetBytes()
        {
            List<byte> byteList = new List<byte>();
            byteList.Add(_color.R);
            byteList.Add(_color.G);
            byteList.Add(_color.B);
            byteList.Add(_color.A);
            // BitConverter turns a bool into a single byte, which makes the record five bytes
            // long.
            byteList.AddRange(BitConverter.GetBytes(_fadingColor));
            return byteList.ToArray();
        }

        /// <summary>
        /// Reads the same field order that GetBytes writes, starting at StartingIndex. It returns
        /// the number of bytes consumed, always 5, so a caller can move its offset forward. An
        /// array with fewer than five bytes left throws an exception.
        /// </summary>
        public int SetValues(byte[] data, int StartingIndex)
        {
            int originalStartingIndex = StartingIndex;

            _color.R = data[StartingIndex];
            StartingIndex++;
            _color.G = data[StartingIndex];
            StartingIndex++;
            _color.B = data[StartingIndex];
            StartingIndex++;
            _color.A = data[StartingIndex];
            StartingIndex++;
            // BitConverter.ToBoolean reads any nonzero byte as true.
            _fadingColor = BitConverter.ToBoolean(data, StartingIndex); StartingIndex++;

            return (StartingIndex - originalStartingIndex);
        }

        #endregion
    }
}
