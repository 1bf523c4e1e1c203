// Stand-in for the HL7 integration engine's plug-in base types, which are not here. The engine
// loads a plug-in, hands each parsed message to DoProcess, and gives it ctx, the "HealthCare" database.
using Microsoft.Practices.EnterpriseLibrary.Data;
using NHapi.Base.Model;

namespace IxviTra.Adapter.BizComponent.Base
{
    public interface IBizComponent
    {
        string DoProcess(IMessage m);
    }

    public abstract class BaseBizComponent : IBizComponent
    {
        private readonly Database _ctx = new Database("HealthCare");

        protected Database ctx
        {
            get { return _ctx; }
        }

        public abstract string DoProcess(IMessage m);
    }
}
