using CircuitGame;
using CircuitGame.LocalProfiles;
using CircuitGame.CGLogin;
using CircuitGame.CGPreferences;
using CircuitGame.HelperRoutines;
