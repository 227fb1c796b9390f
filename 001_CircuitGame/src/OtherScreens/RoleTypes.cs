using CircuitGame.HelperRoutines;

namespace CircuitGame.OtherScreens
{
    /// <summary>
    /// RoleNone is pinned at 0; puzzle roles take 1 to 9, territory roles 10 to 20, and
    /// NumberOfRoles is 21 only while it stays last.
    /// </summary>
    public enum RoleTypes
    {
        RoleNone = 0,
        Puzzle_Destroyer,
        Puzzle_Suicidal,
        Puzzle_Mastermind,
        Puzzle_GloryHound,
        Puzzle_Forager,
        Puzzle_Bumper,
        Puzzle_Wuss,
        Puzzle_DareDevil,
        Puzzle_Glitcher,
        Territory_Destroyer,
        Territory_Suicidal,
        Territory_Hunter,
        Territory_Glitcher,
        Territory_Thief,
        Territory_Survivor,
        Territory_Pacifist,
        Territory_GloryHound,
        Territory_WussFactory,
        Territory_Bumper,
        Territory_DareDevil,

        NumberOfRoles
    }
}
