/*
 * Holds one home-server user as built by WHSUser.WHSUsers. Its read-only properties expose fields
 * that are set once in the constructor.
 */
namespace DrataNia
{
    public class WHS_UserInfo
    {
        private string name;
        private string firstName;
        private string lastName;
        private bool isManager;
        private bool isRemoteAccessUser;

        public WHS_UserInfo(string name, string firstName, string lastName, bool isManager, bool isRemoteAccessUser)
        {
            this.name = name;
            this.firstName = firstName;
            this.lastName = lastName;
            // A user counts as a manager only with remote access as well: isManager true and
            // isRemoteAccessUser false give IsManager false.
            this.isManager = isManager && isRemoteAccessUser;
            this.isRemoteAccessUser = isRemoteAccessUser;
        }

        public string Name
        {
            get { return this.name; }
        }

        public string FirstName
        {
            get { return this.firstName; }
        }

        public string LastName
        {
            get { return this.lastName; }
        }

        public bool IsManager
        {
            get { return this.isManager; }
        }

        public bool IsRemoteAccessUser
        {
            get { return this.isRemoteAccessUser; }
        }
    }
}
