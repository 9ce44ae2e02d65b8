/*
 * Contract for closing a modal while passing back a value of any type.
 */
namespace DorsaTia.Interfaces
{
    public interface IModalOpener
    {
        void CloseModal<T>(T returnObject);
    }
}
