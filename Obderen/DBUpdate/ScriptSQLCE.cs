/*
 * Provides the same five upgrade packages as ScriptSQL, matching it statement for statement,
 * including versions, sequence numbers and ShowMsg values, so a change made to one class leaves
 * the two out of step unless it is repeated in the other. Each package's statements depend on the
 * schema built by the lower-numbered packages, so they apply cleanly only in ascending Sequence.
 * GetOldPackages yields 3, 2 and 1 as one array, and the later steps 4 and 5 come from their own
 * methods.
 */
namespace Obderen.DBUpdate
{
  public static class ScriptSQLCE
  {
    public static ScriptUpdatePackage GetLastPackage()
    {
      // Within this list the groups go in first. EmployeeGroup is created just above with
      // IDENTITY(1,1), so the three inserts receive IDs 1, 2 and 3, and the final Employee
      // insert's EmployeeGroupId of 1 names the first group. Each unique index covers the same
      // [ID] column as its table's primary key. The INSERTs quote the column as [Description ],
      // trailing space included, which has to match the CREATE TABLE text exactly.
      return new ScriptUpdatePackage("2.5.0.0", 5, new string[]{
        "CREATE TABLE [EmployeeGroup] (\r\n  [ID] int NOT NULL  IDENTITY (1,1)\r\n, [Description ] nvarchar(200) NULL\r\n, [Name] nvarchar(100) NULL\r\n)",
"ALTER TABLE [EmployeeGroup] ADD CONSTRAINT [PK_EmployeeGroup] PRIMARY KEY ([ID])",
"CREATE UNIQUE INDEX [UQ__EmployeeGroup__000000000000040F] ON [EmployeeGroup] ([ID] ASC)",
"CREATE TABLE [Employee] (\r\n  [ID] int NOT NULL  IDENTITY (1,1)\r\n, [Name] nvarchar(100) NULL\r\n, [Surname] nvarchar(100) NULL\r\n, [Password] nvarchar(100) NULL\r\n, [Address] nvarchar(100) NULL\r\n, [EmployeeGroupId] int NULL\r\n, [Active] int NULL\r\n, [Email] nvarchar(128) NULL\r\n, [Sort] int NULL\r\n, [Hide] int NULL\r\n)",
"ALTER TABLE [Employee] ADD CONSTRAINT [PK_Employee] PRIMARY KEY ([ID])",
"CREATE UNIQUE INDEX [UQ__Employee__0000000000000058] ON [Employee] ([ID] ASC)",
"INSERT INTO [EmployeeGroup] ([Description ],[Name]) VALUES (N'',N'Skrbnik')",
"INSERT INTO [EmployeeGroup] ([Description ],[Name]) VALUES (N'',N'Upravitelj')",
"INSERT INTO [EmployeeGroup] ([Description ],[Name]) VALUES (N'',N'Uporabnik')",
"insert into Employee (Name, Password, EmployeeGroupId) values ('Skrbnik', '1', 1)"
      }, 1);
    }

    /// <summary>
    /// Sequence 4 sits between the old packages and the last one. It only appends the
    /// LocalProduction and OrganicProduction bit columns to Ingredient, which must already exist
    /// from Sequence 1.
    /// </summary>
    public static ScriptUpdatePackage GetPreviousPackage()
    {
      return new ScriptUpdatePackage("2.3.1.0", 4, new string[]{
        "alter table ingredient add LocalProduction bit",
        "alter table ingredient add OrganicProduction bit",
      }, 1);
    }

    /// <summary>
    /// The array is sorted in descending Sequence. Running it front to back would fail: Sequence 3
    /// adds PlanItem's key to Menu, and Sequence 2 adds MenuItem's and CustomerIngredient's keys to
    /// Menu and Ingredient, tables that only Sequence 1 creates. Within each package the order is
    /// CREATE TABLE, then PRIMARY KEY, then foreign keys, and Allergen exists before Ingredient's
    /// AllergenId columns reference it.
    /// </summary>
    public static ScriptUpdatePackage[] GetOldPackages()
    {
      // These constructor calls omit showMsg, which leaves it at 0 for all three packages.
      return new ScriptUpdatePackage[] {
        new ScriptUpdatePackage("2.0.0.0", 3, new  string[]{
          "CREATE TABLE Settings\r\n(\r\n    [Key]  nvarchar(100) not null,\r\n    Value  nvarchar(2048)\r\n)",
"ALTER TABLE Settings ADD PRIMARY KEY ([Key])",
"CREATE TABLE DBVersion\r\n(\r\n  [Id] int NOT NULL IDENTITY(1,1),\r\n  Ver nvarchar(32),\r\n  Applied datetime,\r\n  Source nvarchar(32),\r\n  ShowMsg int\r\n)",
"ALTER TABLE DBVersion ADD CONSTRAINT[PK_DBVersion] PRIMARY KEY([Id])",
"create table Meal\r\n(\r\n    Id int IDENTITY(1, 1) not null,\r\n    Name nvarchar(100),\r\n    Hour int,\r\n    Minutes int\r\n)",
"ALTER TABLE Meal ADD PRIMARY KEY(Id)",
"create table PlannedMeal\r\n(\r\n    Id int IDENTITY(1, 1) not null,\r\n    MealId int not null,\r\n    Time datetime,\r\n    Quantity numeric(18, 2) not null,\r\n    Description nvarchar(100),\r\n    Created datetime,\r\n    Modified datetime\r\n)",
"ALTER TABLE PlannedMeal ADD PRIMARY KEY(Id)",
"ALTER TABLE PlannedMeal ADD CONSTRAINT fk_P_Meal FOREIGN KEY(MealId) references Meal(Id)",
"create table PlanItem\r\n(\r\n    Id int IDENTITY(1, 1) not null,\r\n    PlanId int not null,\r\n    MenuId int not null,\r\n    Persons numeric(18, 2) not null,\r\n    Description nvarchar(100)\r\n)",
"ALTER TABLE PlanItem ADD PRIMARY KEY(Id)",
"ALTER TABLE PlanItem ADD CONSTRAINT fk_PI_Plan FOREIGN KEY(PlanId) references PlannedMeal(Id)",
"ALTER TABLE PlanItem ADD CONSTRAINT fk_PI_Menu FOREIGN KEY(MenuId) references Menu(Id)",
        }),
        new ScriptUpdatePackage("1.2.0.2", 2, new string[]{
        "create table MenuItem\r\n(\r\n    Id int IDENTITY(1,1) not null,\r\n    MenuId int not null,\r\n    IngredientId int not null,\r\n    Quantity numeric(18,2) not null,\r\n    Description nvarchar(100),\r\n    Created datetime,\r\n    Modified datetime\r\n)",
"ALTER TABLE MenuItem ADD PRIMARY KEY (Id)",
"ALTER TABLE MenuItem ADD CONSTRAINT fk_menu FOREIGN KEY (MenuId) references Menu(Id)",
"ALTER TABLE MenuItem ADD CONSTRAINT fk_ingredient FOREIGN KEY (IngredientId) references Ingredient(Id)",
"create table Allergen\r\n(\r\n    Id int IDENTITY(1,1) not null,\r\n    Name nvarchar(100) not null,\r\n    Description nvarchar(100) not null\r\n)",
"ALTER TABLE Allergen ADD PRIMARY KEY (Id)",
"ALTER TABLE Ingredient ADD AllergenId int",
"ALTER TABLE Ingredient ADD CONSTRAINT fk_allergen FOREIGN KEY (AllergenId) references Allergen(Id)",
"ALTER TABLE Ingredient ADD AllergenId2 int",
"ALTER TABLE Ingredient ADD CONSTRAINT fk_allergen2 FOREIGN KEY (AllergenId2) references Allergen(Id)",
"ALTER TABLE Ingredient ADD AllergenId3 int",
"ALTER TABLE Ingredient ADD CONSTRAINT fk_allergen3 FOREIGN KEY (AllergenId3) references Allergen(Id)",
"ALTER TABLE Allergen ADD ImgFile nvarchar(150)",
"CREATE TABLE Customer (\r\n  [ID] int NOT NULL  IDENTITY (1,1)\r\n, [Name] nvarchar(150) NULL\r\n, [Street] nvarchar(100) NULL\r\n, [PostNumber] nvarchar(16) NULL\r\n, [City] nvarchar(100) NULL\r\n, [Entered] datetime NULL\r\n, [Email] nvarchar(100) NULL\r\n, [Telephone] nvarchar(100) NULL\r\n, [Fax] nvarchar(100) NULL\r\n, [TaxNumber] nvarchar(100) NULL\r\n, [TaxPayer] int NULL\r\n, [Public] bit NULL\r\n, [Local] bit NULL\r\n, [GSM] nvarchar(16) NULL\r\n, [URL] nvarchar(128) NULL\r\n, [Country] nvarchar(64) NULL\r\n, [Note] nvarchar(255) NULL\r\n, [VersionInt] bigint NULL\r\n)",
"ALTER TABLE Customer ADD PRIMARY KEY ([ID])",
"create table CustomerIngredient\r\n(\r\n    Id int IDENTITY(1,1) not null,\r\n    CustomerId int not null,\r\n    IngredientId int not null,\r\n    Created datetime,\r\n    Modified datetime\r\n)",
"ALTER TABLE CustomerIngredient ADD PRIMARY KEY (Id)",
"ALTER TABLE CustomerIngredient ADD CONSTRAINT fk_CI_Customer FOREIGN KEY (CustomerId) references Customer(Id)",
"ALTER TABLE CustomerIngredient ADD CONSTRAINT fk_CI_Ingredient FOREIGN KEY (IngredientId) references Ingredient(Id)",
        }),
        new ScriptUpdatePackage("1.0.0.0", 1, new string[]{
        "create table EMTag\r\n(\r\n    Id int IDENTITY(1,1) not null,\r\n    Description nvarchar(100),\r\n    ShortDesc nvarchar(10)\r\n)",
"ALTER TABLE EMTag ADD PRIMARY KEY (Id)",
"create table Category\r\n(\r\n    Id int IDENTITY(1,1) not null,\r\n    Name nvarchar(100)\r\n)",
"ALTER TABLE Category ADD PRIMARY KEY (Id)",
"create table Ingredient\r\n(\r\n    Id int IDENTITY(1,1) not null,\r\n    Name nvarchar(100) not null,\r\n    EmTagId int not null\r\n)",
"ALTER TABLE Ingredient ADD PRIMARY KEY (Id)",
"ALTER TABLE Ingredient ADD CONSTRAINT fk_emtag FOREIGN KEY (EmTagId) references EmTag(Id)",
"create table Menu\r\n(\r\n    Id int IDENTITY(1,1) not null,\r\n    Name nvarchar(100) not null,\r\n    CategoryId int not null,\r\n    Persons numeric(18,2) not null,\r\n    Description nvarchar(100),\r\n    Created datetime,\r\n    Modified datetime\r\n)",
"ALTER TABLE Menu ADD PRIMARY KEY (Id)",
"ALTER TABLE Menu ADD CONSTRAINT fk_category FOREIGN KEY (CategoryId) references Category(Id)",
        })
       };
    }
  }
}
