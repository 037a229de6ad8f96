namespace Quest.Compare.General.SysInterfaces
{
    /// <summary>
    /// Progress of a command: a current index and step, each inside its own interval.
    /// </summary>
    public interface ICommandProgress
    {
        Interval GetIndexInterval();

        Interval SetIndexInterval(Interval value);

        int GetCurrentIndex();

        int SetCurrentIndex(int nIndex);

        Interval GetStepInterval();

        Interval SetStepInterval(Interval value);

        int GetCurrentStep();

        int SetCurrentStep(int nStep);
    }
}
