using Microsoft.CSharp;
using System.CodeDom.Compiler;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace CircuitGame
{
}
