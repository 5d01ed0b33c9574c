/*
 * Declares the dialog calls used by offline authentication (saving a request file, choosing a
 * response file, showing the result) and a provider of grade defaults.
 */
using System.Collections.Generic;
using Cydevex.Extensions.IO;


namespace Cydevex.JukeDoX4.Authentication;

public interface IAuthDialog
{
  FilePath? SaveOfflineRequestDialog();
  FilePath? ShowOfflineResponse();
  void ShowResult(bool success,IReadOnlyList<string> errors);

}

public interface IDefaultGradeIdProvider
{
  public string DefaultGradeId { get; }
  public string[] KnownGrades { get; }
  public string HomePage { get; }

}
