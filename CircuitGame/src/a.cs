using CircuitGame;
using CircuitGame.HelperRoutines;
