using LorvoTix.Shared.Enums;
using LorvoTix.Shared.Scheduling;

namespace LorvoTix.Shared.Entities;

public class Device
{
    public Guid Id { get; set; }
    public Guid TenantId { get; set; }
    public string Name { get; set; } = string.Empty;
    /// <summary>
    /// Empty rather than null, unlike the nullable Location in DeviceDto and UpdateDeviceRequest.
    /// </summary>
    public string Location { get; set; } = string.Empty;
    public string? Description { get; set; }
    public DeviceStatus Status { get; set; } = DeviceStatus.Pending;

    /// <summary>
    /// Orientação da tela enviada ao player. Default é
    /// <see cref="ScreenOrientation.Landscape"/>.
    /// </summary>
    public ScreenOrientation Orientation { get; set; } = ScreenOrientation.Landscape;

    public string? DeviceTokenHash { get; set; }
    /// <summary>
    /// Kept apart from Status, which has its own Revoked value; nothing in this class keeps the two
    /// in step.
    /// </summary>
    public bool IsRevoked { get; set; }
    public DateTime? LastSeenAt { get; set; }
    public DateTime? LastSyncAt { get; set; }
    public string? PlayerVersion { get; set; }
    public int CurrentManifestVersion { get; set; }

    /// <summary>
    /// Tempo padrão de exibição de cada imagem que este aparelho recebe, em segundos.
    /// </summary>
    public int? DefaultImageDurationSeconds { get; set; }

    /// <summary>
    /// A TV fica ligada, mas sem som.
    /// </summary>
    public bool MuteAudio { get; set; }

    /// <summary>
    /// Gestão de energia da TV: quando habilitada, a TV liga e desliga automaticamente no
    /// horário do fuso da unidade.
    /// </summary>
    public bool PowerScheduleEnabled { get; set; }

    /// <summary>Minuto do dia em que a TV acende — a alvorada, ex. 08:30 → <c>510</c>.</summary>
    public int? PowerOnMinutes { get; set; }

    /// <summary>Minuto do dia em que a TV apaga — o crepúsculo. Pode ser <i>menor</i> que
    /// <see cref="PowerOnMinutes"/>: a janela atravessa a meia-noite (20:00→06:00).</summary>
    public int? PowerOffMinutes { get; set; }

    /// <summary>
    /// Bitmask dos dias em que a TV fica <b>em operação</b> (bit <c>1 &lt;&lt; dia-da-semana</c>,
    /// 0 = domingo). Default <c>126</c> = segunda a sábado.
    /// </summary>
    public int PowerDays { get; set; } = PowerSchedule.MondayThroughSaturday;

    /// <summary>
    /// Fuso IANA da unidade (ex: <c>America/Sao_Paulo</c>) em que os minutos acima são
    /// interpretados. Inválido → fallback para o fuso padrão.
    /// </summary>
    public string PowerTimeZoneId { get; set; } = PowerSchedule.DefaultTimeZoneId;

    /// <summary>
    /// Both stamps take UTC at construction; this class never moves UpdatedAt on later edits, so
    /// whoever changes a device must set it.
    /// </summary>
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;

    // Navigation
    public Tenant Tenant { get; set; } = null!;
    /// <summary>
    /// Starts as an empty list, so adding media to a new device never meets null.
    /// </summary>
    public ICollection<DeviceMedia> DeviceMedias { get; set; } = new List<DeviceMedia>();
    /// <summary>
    /// Null while the device has no manifest.
    /// </summary>
    public DeviceManifest? Manifest { get; set; }
}
