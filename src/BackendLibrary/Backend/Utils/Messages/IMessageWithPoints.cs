/*
 * Extends IMessage without adding members; implementing it only marks a type.
 */
namespace BackendLibrary.Backend.Utils.Messages
{
    public interface IMessageWithPoints : IMessage
    {
    }
}
