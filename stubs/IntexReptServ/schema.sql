-- Stand-in for the Oracle database behind the report service: the tables and columns that
-- VALRITRAData.GetEKGB reads, and the Oracle functions it calls. Text holds GB2312 bytes read as
-- Latin-1, as the real database hands it.
CREATE TABLE EKKOPF (EKKMANDANT varchar(2), EKKAUFKRS varchar(2), EKKAUFLFD varchar(6),
  EKKLIEFNR varchar(8), EKKBDAT numeric(8), EKKKNTRNRL varchar(20));
CREATE TABLE EKPOS (EKPMANDANT varchar(2), EKPAUFKRS varchar(2), EKPAUFLFD varchar(6),
  EKPAUFPOS varchar(3), EKPSA varchar(2), EKPART varchar(20), EKPVAR varchar(3),
  EKPME1 numeric, EKPPRME numeric);
CREATE TABLE LIEFDAT (LSMANDANT varchar(2), LSLIEFNR varchar(8), LSNAME2 varchar(40));
CREATE TABLE GPDAT (GPMANDANT varchar(2), GPBESTKRS varchar(2), GPBESTLFD varchar(6),
  GPBESTPOS varchar(3), GPEINBRUT numeric, GPEINDAT numeric(8));
CREATE TABLE GSDAT (GSMANDANT varchar(2), GSART varchar(20), GSVAR varchar(3), GSHANDLNR varchar(40));

CREATE FUNCTION to_number(text) RETURNS numeric AS 'SELECT $1::numeric' LANGUAGE sql IMMUTABLE;
CREATE SCHEMA utl_raw;
CREATE FUNCTION utl_raw.cast_to_varchar2(text) RETURNS text AS 'SELECT $1' LANGUAGE sql IMMUTABLE;
