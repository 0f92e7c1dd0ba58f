/*
 * A bare entity whose only data is a settable Guid identifier.
 */
namespace LorvoTix.Shared.Entities;

public class Tenant
{
    public Guid Id { get; set; }
}
