using CircuitGame.HelperRoutines;

namespace CircuitGame
{
}
