/*
 * Carries a user-chosen logo path and lab name, both fixed at creation.
 */
namespace Lorlemex.Signature.Export;

public class UserCustomCertificate
{
    public string LogoFilePath { get; init; }
    public string LabName { get; init; }
}
