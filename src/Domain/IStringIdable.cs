/*
 * Contract for anything keyed by a string Id, which UnlockLog implements.
 */
namespace Domain
{
    public interface IStringIdable
    {
        string Id { get; set; }
    }

}
