using System;

namespace Alrodor.Common
{
    /// <summary>
    /// for reporting progress. sender is the class doing the work
    /// </summary>
    /// <param name="min">min range of progress</param>
    /// <param name="max">max range of progress</param>
    /// <param name="value">current progress value</param>
    public delegate void CryptoProgressCallBack(Int64 min, Int64 max, Int64 value);
}
