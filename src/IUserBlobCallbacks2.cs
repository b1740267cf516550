/// <summary>
/// The form of IUserBlobCallbacksBase that components register with
/// SVGameManager.RegisterComponentForUserBlob.
/// </summary>
public interface IUserBlobCallbacks2 : IUserBlobCallbacksBase
{
}
