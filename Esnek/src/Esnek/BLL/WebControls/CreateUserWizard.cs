using System;
using System.ComponentModel;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Security.Permissions;

namespace Esnek.BLL.WebControls
{
    /// <summary>
    /// Web control that collects sign-up fields, checks the required ones and creates a membership
    /// account. Components assigned to its properties are registered in a shared Container, and
    /// CreateChildControls renders them in that order. A click on the submit button runs
    /// OnBeginUserCreate, which validates the fields, creates the user, assigns roles and raises
    /// UserCreated with the resulting status.
    /// </summary>
    public class CreateUserWizard : CompositeControl
    {
        /// <summary>
        /// Holds every component assigned through the properties below, in assignment order;
        /// CreateChildControls walks it to build the child controls, so a component not set through
        /// a property is never rendered.
        /// </summary>
        public System.ComponentModel.Container Container;

//		// Public events
        public event EventHandler BeginUserCreate;
        public event CreateUserErrorEventHandler UserCreated;
        
//		// Public properties

        [
        PersistenceMode(PersistenceMode.InnerProperty)
        ]
        public UserNameComponent UserName
        {
            get { return mUserName; }
            set {
                // Registering the component here is what gets it rendered; the order in which
                // properties are assigned decides the output order.
                Container.Add(value);
                mUserName = value;
            }
        } private UserNameComponent mUserName;

        [
        PersistenceMode(PersistenceMode.InnerProperty)
        ]
        public UserNameComponent Name
        {
            get { return mName; }
            set {
                Container.Add(value);
                mName = value;
            }
        } private UserNameComponent mName;

        [
        PersistenceMode(PersistenceMode.InnerProperty)
        ]
        public UserNameComponent Surname
        {
            get { return mSurname; }
            set {
                Container.Add(value);
                mSurname = value;
            }
        } private UserNameComponent mSurname;

        [
        PersistenceMode(PersistenceMode.InnerProperty)
        ]
        public EmailComponent Email
        {
            get { return mEmail; }
            set {
                Container.Add(value);
                mEmail = value;
            }
        } private EmailComponent mEmail;
        
        [
        PersistenceMode(PersistenceMode.InnerProperty)
        ]
        public PasswordComponent Password
        {
            get { return mPassword; }
            set {
                Container.Add(value);
                mPassword = value;
            }
        } private PasswordComponent mPassword;
        
        [
        PersistenceMode(PersistenceMode.InnerProperty)
        ]
        public SubmitButtonComponent SubmitButton
        {
            get { return mSubmitButton; }
            set {
                Container.Add(value);
                mSubmitButton = value;
            }
        } private SubmitButtonComponent mSubmitButton;
        
        [
        PersistenceMode(PersistenceMode.InnerProperty)
        ]
        public UserRolesComponent UserRoles
        {
            get { return mUserRoles; }
            set {
                Container.Add(value);
                mUserRoles = value;
            }
        } private UserRolesComponent mUserRoles;

        /// <summary>
        /// ID of a Literal that receives validation messages; it is searched for across the whole
        /// page, not only inside this control.
        /// </summary>
        public string ErrorMessageControlID
        {
            get { return mErrorMessageControlID; }
            set { mErrorMessageControlID = value; }
        } private string mErrorMessageControlID;

        // Constructor
        public CreateUserWizard()
        {
            // The Container must exist before any property setter runs, because each setter adds
            // to it.
            this.Container = new System.ComponentModel.Container();

            // Register BeginUserCreate callback
            this.BeginUserCreate = new EventHandler(BeginUserCreate_Callback);
        }

        // Control Events
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

//		// Custom Events
        protected virtual void OnBeginUserCreate(EventArgs e)
        {
            // The search starts at the Page, so the Literal may sit anywhere on it; clearing its
            // text first keeps messages from an earlier submit from lingering.
            Literal ErrorMessage = CommonMethods.FindControlRecursive(this.Page, ErrorMessageControlID) as Literal;
            ErrorMessage.Text = string.Empty;

            // Check that username is entered if enabled
            if (UserName.IsRequired && (UserName.Value.Trim() == string.Empty)){
                // Each failed check appends that component's ErrorText followed by a closing tag,
                // so with username and email both empty the text becomes UserName.ErrorText +
                // "</ul>" + Email.ErrorText + "</ul>".
                ErrorMessage.Text = ErrorMessage.Text + UserName.ErrorText + "</ul>";
            }
            // Check that Forename/Surname is entered if enabled
            if (Name.IsRequired && (Name.Value.Trim() == string.Empty)){
                ErrorMessage.Text = ErrorMessage.Text + Name.ErrorText + "</ul>";
            }
            if (Surname.IsRequired && (Surname.Value.Trim() == string.Empty)){
                ErrorMessage.Text = ErrorMessage.Text + Surname.ErrorText + "</ul>";
            }
            // Check that email is entered if enabled
            if (Email.IsRequired && (Email.Value.Trim() == string.Empty)){
                ErrorMessage.Text = ErrorMessage.Text + Email.ErrorText + "</ul>";
            }
            // Check that password(s) is entered if enabled
            if (Password.IsRequired && (Password.Value.Trim() == string.Empty)){
                ErrorMessage.Text = ErrorMessage.Text + Password.ErrorText + "</ul>";
            }

            MembershipCreateStatus Status;
            // Any text at this point means at least one required field was blank, so no account is
            // created and UserRejected is reported instead.
            if (ErrorMessage.Text != string.Empty)
            {
                Status = MembershipCreateStatus.UserRejected;
            }
            else
            {
                // Otherwise, create user
                Membership.CreateUser(UserName.Value, Password.Value, Email.Value, null, null, true, out Status);
                // Only username, password and email go to CreateUser, with no question or answer
                // and the account approved; roles from UserRoles are added only on Success, and
                // any other status passes straight to the event.
                if (Status == MembershipCreateStatus.Success)
                {
                    // Creation succeeded, provision roles
                    Roles.AddUserToRoles(UserName.Value, UserRoles.SelectedRoles);
                }
            }

            // Fire UserCreated event
            if (UserCreated != null)
            {
                // Subscribers get the status in every outcome: rejected by validation, refused by
                // the membership provider, or created.
                UserCreated(this, new CreateUserErrorEventArgs(Status));
            }
        }

        // Ouput
        protected override void CreateChildControls()
        {
            // Every item in Container is cast to FormComponent by the loop, so any other type
            // would throw here.
            foreach (FormComponent Component in this.Container.Components) {
                if (Component is SubmitButtonComponent) {
                    ((SubmitButtonComponent)Component).Button.Click += BeginUserCreate;
                }
                // The submit button's Click was already wired to the constructor's handler just
                // above, so clicking it starts validation and creation.
                this.Controls.Add((Control)Component.GetControl());
            }
        }

        // Helpers
        private void BeginUserCreate_Callback(object sender, EventArgs e)
        {
            // Adapts the button's click signature to the protected virtual method, which derived
            // controls can override.
            OnBeginUserCreate(new EventArgs());
        }
    }
}
