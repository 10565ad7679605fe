/*
 * Holds one candidate Inf with its rank, -1 until matched, and its chosen install section.
 */
namespace Belrario.Driver.Core.Install
{
    public class MatchInf
    {
        public Inf Inf;
        public string InstallSectionName;
        public int Rank = -1;

        public MatchInf(Inf inf)
        {
            Inf = inf;
            inf.MatchInf = this;
        }
    }
}
