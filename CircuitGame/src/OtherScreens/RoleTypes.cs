using CircuitGame.HelperRoutines;

namespace CircuitGame.OtherScreens
{
    /// <summary>
    /// RoleNone is pinned at 0; puzzle roles take 1 to 9, territory roles 10 to 20, and
    /// NumberOfRoles is 21 only while it stays after them. The names after it are the ones
    /// Tom.cs counts under, each on the slot (and descriptor) with the same statistic.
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

        NumberOfRoles,
        AllRoles = NumberOfRoles,
        Puzzle_SelfDestruct = Puzzle_Suicidal, Territory_TileCoverer = Puzzle_Mastermind, Puzzle_Blamer = Puzzle_GloryHound,
        Puzzle_Speedster = Puzzle_Forager, Puzzle_Releaser = Puzzle_Bumper, Puzzle_NotUseful = Puzzle_Wuss,
        Puzzle_Pacifist = Puzzle_DareDevil, Puzzle_Shocktrooper = Puzzle_Glitcher,
        Territory_UnderAchiever = Territory_Suicidal, Territory_SelfDestruct = Territory_Hunter,
        Territory_HelperPunisher = Territory_Thief, Territory_Chaser = Territory_WussFactory,
        Territory_Rescuer = Territory_Bumper, Territory_PacktoMan = Territory_DareDevil
    }
}
