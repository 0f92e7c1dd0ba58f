using LorvoTix.Shared.Enums;

namespace LorvoTix.Shared.DTOs.Tenants;

/// <summary>Resumo de um cliente (tenant) — usado no painel admin.</summary>
public record TenantClientDto(
    Guid         Id,
    string       Name,
    string       Slug,
    TenantStatus Status,
    DateTime     CreatedAt,
    string?      OwnerName,
    string?      OwnerEmail,
    Guid?        OwnerId);

/// <summary>Resposta do register quando a aprovação é manual.</summary>
public record RegisterPendingResponse(string Message, bool PendingApproval);
