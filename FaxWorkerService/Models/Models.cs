// FaxWorkerServiceServerUtils.cs imports this namespace; no type of it is used, so it holds none.
namespace FaxWorkerService.Models
{
}
