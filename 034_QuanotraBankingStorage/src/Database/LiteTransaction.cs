using System;

namespace Quanotra.Banking.Storage.Database
{
  /// <summary>
  /// A transaction on a LiteDB database, which binds it to the calling thread. One begun while
  /// the thread already has one is nested: its commit and rollback are left to the outer one.
  /// Disposing an open transaction rolls it back.
  /// </summary>
  public sealed class LiteTransaction : IDisposable
  {
    public LiteTransaction(LiteDB.LiteDatabase db)
    {
      this.Db = db;
      this.Open = db.BeginTrans();
    }

    public void Commit()
    {
      if (this.Open)
      {
        this.Db.Commit();
        this.Open = false;
      }
    }

    public void Rollback()
    {
      if (this.Open)
      {
        this.Db.Rollback();
        this.Open = false;
      }
    }

    public void Dispose()
    {
      this.Rollback();
    }

    private readonly LiteDB.LiteDatabase Db;

    private bool Open;
  }
}
