// Stand-in for the licence services (ConsoftLicenseService, MinetraLicenseService): it always refuses.
// GetProject finds no project, whatever the project, user, password or date.
using System.Xml.Linq;

static class License
{
    public const string Ns = "http://tempuri.org/";

    public static XElement GetProject(XElement request)
    {
        Console.WriteLine($"GetProject {(string)request.Element((XNamespace)Ns + "projectId")}: no project");
        return new XElement((XNamespace)Ns + "GetProjectResponse");
    }
}
