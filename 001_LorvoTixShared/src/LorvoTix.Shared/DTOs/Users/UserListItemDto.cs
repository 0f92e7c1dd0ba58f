/*
 * Immutable positional record holding one user's summary fields for list views; LastLoginAt is
 * nullable.
 */
namespace LorvoTix.Shared.DTOs.Users;

using LorvoTix.Shared.Enums;

public record UserListItemDto(
    Guid Id,
    string Name,
    string Email,
    UserRole Role,
    UserStatus Status,
    DateTime CreatedAt,
    DateTime? LastLoginAt);
