namespace CircuitGame
{
}
