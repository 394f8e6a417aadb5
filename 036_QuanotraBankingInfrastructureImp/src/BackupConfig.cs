/*
 * Holds one integer, CommitsNumber, set only by the constructor, with no range check.
 */
namespace Quanotra.Banking.Infrastructure.Implementation
{
    class BackupConfig
    {
        public BackupConfig(int commitsNumber)
        {
            CommitsNumber = commitsNumber;
        }
        public int CommitsNumber { get;  }
    }
}
