using System.Xml.Serialization;
using CircuitGame.GlobalDataManager;
using CircuitGame.HelperRoutines;
using CircuitGame.CGInterfaces;

namespace CircuitGame
{
}
