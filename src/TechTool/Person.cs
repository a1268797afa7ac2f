/*
 * A plain data class carrying a person's numeric id, names, address and email.
 */
namespace TechTool
{
    public class Person
    {
        public int Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Address { get; set; }
        public string Email { get; set; }
    }
}
