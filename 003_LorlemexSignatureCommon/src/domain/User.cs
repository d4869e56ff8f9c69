namespace Lorlemex.Signature.Common;

public class User(string id, string name)
{
    public string Id { get; } = id;
    public string Name { get; } = name;

    /// <summary>The user logged in to the operating system.</summary>
    public static User CurrentUser { get; } = new(
        $"{Environment.UserDomainName}\\{Environment.UserName}", Environment.UserName);
}
