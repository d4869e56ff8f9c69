/*
 * Wraps an imported Run with one or two unit records, each pairing a run unit with a panel and its
 * detected plate id, and collects these runs by Guid. A run counts as valid only when every unit
 * it holds has a panel and a non-blank plate id.
 */
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain.DataModel;
using Lorlemex.Signature.Import.Dto;

namespace Lorlemex.Signature.Core.Domain;

public class OnBoardingPrePlateInfo
{
    public Dictionary<Guid, PrePlateRun> PrePlateRunsDict = new();
}

public class PrePlateRun
{
    public Run Run { get; }
        
    public PrePlateRunUnit RunUnit1 { get; }
    public PrePlateRunUnit? RunUnit2 { get; }

    public PrePlateRun(Run run, Panel? panel)
    {
        Run = run;
        // RunUnits must hold at least one entry; RunUnit2 is filled only when it holds exactly
        // two, and otherwise stays null, which IsValid treats as valid.
        RunUnit1 = new PrePlateRunUnit(run.RunUnits[0], panel) { PlateId = run.RunUnits[0].DetectedPlateId };
        if (run.RunUnits.Count == 2)
        {
            RunUnit2 = new PrePlateRunUnit(run.RunUnits[1], panel) { PlateId = run.RunUnits[1].DetectedPlateId };
        }
    }

    public bool IsValid => RunUnit1.IsValid && (RunUnit2?.IsValid ?? true);
}

public class PrePlateRunUnit(RunUnit runUnit, Panel? panel)
{
    public bool IsValid => 
        Panel != null &&
        !string.IsNullOrWhiteSpace(PlateId?.Value);

    public RunUnit RunUnit { get; } = runUnit;
    public Panel? Panel { get; set; } = panel;
    public PlateId? PlateId { get; set; }
}
