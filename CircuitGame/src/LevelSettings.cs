using CircuitGame;
using CircuitGame.HelperRoutines;

namespace CircuitGame
{
}
