/*
 * Contract for a wizard page that checks its own data asynchronously, reporting through a result.
 */
using AccSer.Models;
using System.Threading.Tasks;

namespace AccSer.Helper
{
    public interface IWizardPage
    {
        Task<ErrorExceptionResult> CheckData();
    }
}
