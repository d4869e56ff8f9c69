/*
 * Holds at most one OnBoardingPrePlateInfo between calls: SetState replaces it, ResetState clears
 * it, and HasState reports whether GetState would return a non-null value.
 */
using Lorlemex.Signature.Core.Domain;

namespace Lorlemex.Signature.Core.DataModel;

public class OnBoarding
{
    /// <summary>
    /// Null until SetState is called and again after ResetState.
    /// </summary>
    private OnBoardingPrePlateInfo? _onBoardingPrePlateInfo;
        
    public void ResetState()
    {
        _onBoardingPrePlateInfo = null;
    }

    public bool HasState()
    {
        return _onBoardingPrePlateInfo != null;
    }

    public void SetState(OnBoardingPrePlateInfo onBoardingPrePlateInfo)
    {
        _onBoardingPrePlateInfo = onBoardingPrePlateInfo;
    }
    
    public OnBoardingPrePlateInfo? GetState()
    {
        return _onBoardingPrePlateInfo;
    }
}
