/*
 * Holds contacts and contact groups in memory, with membership kept on both sides as GUID lists:
 * each Contact lists its groups' GUIDs and each ContactGroup lists its members' GUIDs.
 * AllContactInformation owns both collections. When a contact or group is removed, it first clears
 * that item from every object on the other side. Contact.AddGroupMembership updates both lists,
 * while Contact.ClearGroupMembership and ContactGroup.ClearMembers touch only their own list.
 * Lookups are linear scans by GUID and return null when nothing matches.
 */
using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;

namespace LPRCommon.Database
{
    [Serializable]
    public class AllContactInformation
    {
        public List<Contact> Contacts;
        public List<ContactGroup> ContactGroups;

        public AllContactInformation()
        {
            Contacts = new List<Contact>();
            ContactGroups = new List<ContactGroup>();
        }

        /// <summary>
        /// Group lists are cleaned before the contact leaves Contacts. List.Remove compares by
        /// reference here, because Contact does not override Equals, and does nothing if the
        /// contact is absent.
        /// </summary>
        public void RemoveContact(Contact contact)
        {
            ClearGroupMembership(contact);

            Contacts.Remove(contact);
        }

        public void RemoveGroup(ContactGroup group)
        {
            ClearGroupMembers(group);

            ContactGroups.Remove(group);
        }

        public void ClearGroupMembers(ContactGroup group)
        {
            foreach(Contact c in Contacts)
            {
                c.RemoveGroupMembership(group);
            }
        }

        public void ClearGroupMembership(Contact c)
        {
            foreach (ContactGroup gp in ContactGroups)
            {
                gp.RemoveMember(c);
            }
        }

        public void AddGroupMembership(Contact contact, ContactGroup group)
        {
        }

        public ContactGroup GetContactGroup(Guid guid)
        {
            foreach (ContactGroup cg in ContactGroups)
            {
                if (cg.GUID == guid)
                    return cg;
            }
            return null;
        }

        public Contact GetContact(Guid guid)
        {
            foreach (Contact c in Contacts)
            {
                if (c.GUID == guid)
                    return c;
            }
            return null;
        }
    }

    [Serializable]
    public class Contact
    {
        public int ID;
        public String FirstName;
        public String Surname;
        public String Email;
        public String CellPhone;
        /// <summary>
        /// A new GUID is made in the constructor, and groups refer to a contact only by this value.
        /// ID starts at -1 rather than 0.
        /// </summary>
        public Guid GUID;
        public List<Guid> GroupMembership;

        public Contact()
        {
            ID = -1;
            GUID = Guid.NewGuid();
            GroupMembership = new List<Guid>();
        }

        public bool IsMemberOfGroup(ContactGroup g)
        {
            foreach(Guid MemberOfGroup in GroupMembership)
            {
                if (MemberOfGroup == g.GUID)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns early when already a member, which also keeps duplicates out of the group's
        /// list. Otherwise both sides are updated, the group through AddMember, which checks again.
        /// </summary>
        public void AddGroupMembership(ContactGroup g)
        {
            if (IsMemberOfGroup(g) == true)
                return;

            GroupMembership.Add(g.GUID);
            g.AddMember(this);
        }

        public void ClearGroupMembership()
        {
            GroupMembership.Clear();
        }

        public void RemoveGroupMembership(ContactGroup g)
        {
            // Returns straight after Remove, because continuing a foreach over a list that was
            // just changed would throw InvalidOperationException. Only the first matching GUID is
            // removed.
            foreach(Guid MemberOfGroup in GroupMembership)
            {
                if(MemberOfGroup == g.GUID)
                {
                    GroupMembership.Remove(MemberOfGroup);
                    return;
                }
            }
        }
    }

    [Serializable]
    public class ContactGroup
    {
        public int ID;
        public Guid GUID;
        public String Name;
        public List<Guid> Members;

        public ContactGroup()
        {
            GUID = Guid.NewGuid();
            ID = -1;
            Members = new List<Guid>();
        }

        public bool IsMemberOfGroup(Contact c)
        {
            foreach(Guid GroupMember in Members)
            {
                if (GroupMember == c.GUID)
                    return true;
            }

            return false;
        }

        public void AddMember(Contact c)
        {
            if (IsMemberOfGroup(c) == true)
                return;

            Members.Add(c.GUID);
        }

        public void ClearMembers()
        {
            Members.Clear();
        }

        public void RemoveMember(Contact c)
        {
            // Uses the same early return as Contact.RemoveGroupMembership, so only the first
            // matching GUID goes.
            foreach(Guid GroupMember in Members)
            {
                if(GroupMember == c.GUID)
                {
                    Members.Remove(GroupMember);
                    return;
                }
            }
        }
    }
}
