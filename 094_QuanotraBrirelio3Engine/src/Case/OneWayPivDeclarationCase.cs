/*
 * Tracks a one-way salary declaration through four states in order: InitialState, DataUploaded,
 * DataReleased and FinalState. Each IsStateValidFor... check adds a state condition to the base
 * class check, and the matching GoToStateAfter... method moves to the next state. CreateCase
 * builds a new case in InitialState through the private constructor. The internal constructor
 * rebuilds a case from the stored key and value tuples that GetData writes.
 */
using Quanotra.Brirelio3.Engine.Data;
using Quanotra.Brirelio3.Engine.Message;
using Quanotra.Brirelio3.ToolBox;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace Quanotra.Brirelio3.Engine.Case
{
  public sealed class OneWayPivDeclarationCase
    : AbstractOneWayCase
  {
    private OneWayPivDeclarationCase(DirectoryInfo folder, DateTime startTime, MessageSaver<AbstractUploadRequest> uploadRequest)
      : base(folder, startTime, uploadRequest)
    {
      this.CurrentState = State.InitialState;
    }

    /// <summary>
    /// The base constructor reads its own tuples first, and State is read afterwards. This matches
    /// GetData, which appends State after the base data, so the two must keep the same order.
    /// </summary>
    internal OneWayPivDeclarationCase(DirectoryInfo folder, IEnumerator<Tuple<string, string>> data)
      : base(folder, data)
    {
      State state = data.ParseNextEnum<State>(Strings.State);
      this.CurrentState = state;
    }

    public State CurrentState { get; private set; }
    public override CaseType Type { get { return CaseType.OneWayPivDeclarationCase; } }

    protected override Func<XDocument, AbstractUploadRequest> GetUploadRequestInstanceCreator()
    {
      return (x) => new SalaryDeclarationRequest(x);
    }

    protected override Func<XDocument, AbstractUploadResponse> GetUploadResponseInstanceCreator()
    {
      return (x) => new SalaryDeclarationResponse(x);
    }

    public static OneWayPivDeclarationCase CreateCase(BrirelioEngine engine, DirectoryInfo folder, SalaryDeclarationRequest declaration, Substitution substitution)
    {
      // AbstractCase.CreateCase uses this delegate to build the instance, which is why the cast on
      // the return line holds.
      Func<DirectoryInfo, DateTime, MessageSaver<AbstractUploadRequest>, AbstractCase> instanceCreator = (f, st, rd) => new OneWayPivDeclarationCase(f, st, rd);
      Func<XDocument, AbstractUploadRequest> requestAndResponseCreator = (x) => new SalaryDeclarationRequest(x);
      return (OneWayPivDeclarationCase)AbstractCase.CreateCase(engine, folder, declaration, substitution, requestAndResponseCreator, instanceCreator);
    }

    public override bool IsInitialState()
    {
      return this.CurrentState == State.InitialState;
    }

    public override bool IsStateValidForUpload()
    {
      return base.IsStateValidForUpload()
          && this.IsInitialState();
    }

    protected override void GoToStateAfterUpload()
    {
      this.CurrentState = State.DataUploaded;
    }

    public override bool IsStateValidForDataRelease()
    {
      return base.IsStateValidForDataRelease()
          && this.CurrentState == State.DataUploaded;
    }

    protected override void GoToStateAfterDataRelease()
    {
      this.CurrentState = State.DataReleased;
    }

    public override bool IsStateValidForSubstitution()
    {
      // The >= test compares the enum's underlying values, so substitution is allowed in
      // DataReleased and FinalState. Reordering the State members would change this rule.
      return base.IsStateValidForSubstitution()
          && this.CurrentState >= State.DataReleased;
    }

    public override bool IsStateIsValidForFinish()
    {
      // Finish is only allowed from DataReleased, so a case that was uploaded but not released
      // cannot be finished.
      return base.IsStateIsValidForFinish()
          && this.CurrentState == State.DataReleased;
    }

    protected override void GoToStateAfterFinish()
    {
      this.CurrentState = State.FinalState;
    }

    protected override IEnumerable<Tuple<string, string>> GetData()
    {
      foreach (Tuple<string, string> tuple in base.GetData())
      {
        yield return tuple;
      }
      yield return Strings.State.CreateTupleForEnum<State>(this.CurrentState);
    }

    public enum State
    {
      /// <summary>
      /// The declaration order sets the numeric values used by the &gt;= comparison in
      /// IsStateValidForSubstitution.
      /// </summary>
      InitialState, DataUploaded, DataReleased, FinalState
    }

    private static class Strings
    {
      public static readonly string State = "State";
    }
  }
}
