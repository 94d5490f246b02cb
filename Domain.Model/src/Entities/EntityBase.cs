/*
 * Base entity with an integer Id and nullable create/update user-and-time audit fields.
 */
namespace Domain.Model.Entities;

public class EntityBase
{
    public int Id { get; set; }

    public string? CreateUser { get; set; }

    public DateTime? CreateTime { get; set; }

    public string? UpdateUser { get; set; }

    public DateTime? UpdateTime { get; set; }
}
