/*
 * Immutable request records for creating users, updating their name, role and status, and
 * resetting passwords.
 */
using LorvoTix.Shared.Enums;

namespace LorvoTix.Shared.DTOs.Users;

public record CreateUserRequest(
    string   Name,
    string   Email,
    string   Password,
    UserRole Role);

/// <summary>
/// Email and password are absent here, so this request cannot change them.
/// </summary>
public record UpdateUserRequest(
    string     Name,
    UserRole   Role,
    UserStatus Status);

public record ResetUserPasswordRequest(string NewPassword);
