using System.Collections.Generic;

// The two name sets are one mode each: S/L are the small (4) and large (6) boards.
public enum Modes
{
    KingsPloyS = 0,
    KingsPloyL = 1, Kloyphasu = KingsPloyL,
    PawnsJourneyS = 2, SSploy = PawnsJourneyS,
    PawnsJourneyL = 3, BigS = PawnsJourneyL,
    WorldsGapS = 4, MaewKanSai = WorldsGapS,
    WorldsGapL = 5, Poihiew = WorldsGapL,
    PortalS = 6, Sarotsarai = PortalS,
    PortalL = 7, Maemaisomtum = PortalL,
    Ying = 8,
    Daily = 9,
    Creator = 10
}

public enum CharacterTypes { King, Queen, Bishop, Knight, Rook, Pawn, Star }

// A pawn's job: the piece whose moves it took; None when it took another pawn.
public enum PawnTypes
{
    Normal = 0,
    Queen = CharacterTypes.Queen,
    Bishop = CharacterTypes.Bishop,
    Knight = CharacterTypes.Knight,
    Rook = CharacterTypes.Rook,
    None = CharacterTypes.Pawn
}

public enum ColorTypes { None, White, Black }

public enum TileType { NotSet = 0, Normal = NotSet, Empty, Portal }

// Indices of Tile's neighbour array: the straight directions first, then the diagonals.
public enum TileNeighbours { N, S, E, W, NE, SE, SW, NW }

// 32 skins; the ones past Sarot_Deco have no name yet. Last is one past the last skin.
public enum SkinType
{
    Default = 0,
    Classic = 1,
    Kloy_Basic, Kloy_Deco,
    Big_Basic, Big_Deco,
    MeawKanSai_Basic, MeawKanSai_Deco,
    Ying_Basic, Ying_Deco,
    Ploy_Basic, Ploy_Deco,
    PoiHiew_Basic, PoiHiew_Deco,
    MaemaiSomtum_Basic, MaemaiSomtum_Deco,
    Sarot_Basic, Sarot_Deco,
    Last = 32,
    Max = Last
}

// One per text column of the language file.
public enum Languages { EN, TH }

public enum Achievements
{
    PloyAddict, IntermediateFashionista, DenyThyFate, TheGreaterPloy, TheJourney,
    EmperorNewClothes, BehindTheCurtain, NoviceFashionista, LoyalPlotter, SkinLootin
}

public enum PopUpTypes
{
    Exit, BuyMode, BuySkin, CongratulationNotification, DailyNotification, UnderConstruction,
    UpdateAppNotification, OfflineNotification, TestingNotification
}

public enum GameState { Initializing, Idle }

// The web server's answer; 2 is also what NetManager reads when there is no connection.
public enum SubmitStatus { None = 0, Success = 1, Failed = 2 }

public enum Side { Left, Right }

public enum BalloonTypes { Small, Medium, Big, Surprise }

public enum TutorialCommands { Move, Tap, Undo, Restart, Info }

// Bits of the tutorial status kept in PlayerPrefs.
public enum TutorialSteps { MenuTutorial, GameTutorial }

public delegate bool CheckMovement(Character argTarget, Character argFrom);

public delegate List<Tile> GetTile(Character argFrom);
