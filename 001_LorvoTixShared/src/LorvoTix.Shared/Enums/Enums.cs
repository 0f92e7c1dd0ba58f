namespace LorvoTix.Shared.Enums;

/// <summary>
/// Member order fixes the numeric values; the folder-scan test sorts by them and expects Image
/// before Video.
/// </summary>
public enum MediaType
{
    Image,
    Video,
    Audio,
    News,
    Weather,
    Lottery,
    Playlist,
}

public enum PlaylistPlaybackMode
{
    /// <summary>Na ordem fixa da playlist.</summary>
    Mixed,
    /// <summary>Ordem sorteada a cada passada.</summary>
    Shuffle,
    /// <summary>Um item por rodada do slot.</summary>
    OnePerRound,
}

public enum PlaylistStatus
{
    Active,
}

public enum DeviceStatus
{
    Pending,
    Online,
    Offline,
    Revoked,
}

public enum DeviceMediaStatus
{
    Active,
    Removed,
}

public enum PairingSessionStatus
{
    Pending,
    Approved,
    Expired,
}

/// <summary>
/// Unknown is 0, so a default value reads as Unknown; the player reports ScreenOff while the power
/// schedule has the screen closed.
/// </summary>
public enum PlayerState
{
    Unknown,
    Idle,
    Playing,
    ScreenOff,
}

public enum MediaStatus
{
    Ready,
}

/// <summary>Cliente aguardando a aprovação manual ou ativo.</summary>
public enum TenantStatus
{
    PendingApproval,
    Active,
}

public enum UserRole
{
    Admin,
    User,
}

public enum UserStatus
{
    Active,
    Disabled,
}
