/* BOF repository, version 1 to 2: the repository properties table and its version row. */
/* Each statement ends with ';' at the end of a line. */
CREATE TABLE BOF__REPOSITORY_PROPERTIES (PROPERTY_NAME NVARCHAR(128) NOT NULL PRIMARY KEY, PROPERTY_VALUE NVARCHAR(255));
INSERT INTO BOF__REPOSITORY_PROPERTIES (PROPERTY_NAME, PROPERTY_VALUE) VALUES ('RepositoryVersion', '2');
