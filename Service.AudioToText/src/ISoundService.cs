/*
 * Declares an asynchronous, cancellable operation that takes a sound path, save path and duration,
 * and yields an integer.
 */
namespace Service.AudioToText;
using System.Threading.Tasks;

public interface ISoundService
{
    Task<int> ProcessSound(string soundPath, string savePath, int duration, System.Threading.CancellationToken token);
}
