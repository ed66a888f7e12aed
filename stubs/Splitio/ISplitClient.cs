// Stand-in for the Splitio SDK's ISplitClient (see SplitFactory.cs).
namespace Splitio.Services.Client.Interfaces
{
    public interface ISplitClient
    {
        void BlockUntilReady(int blockMilisecondsUntilReady);

        string GetTreatment(string key, string feature);
    }
}
